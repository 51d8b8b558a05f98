namespace Dalrotia.SavapiNET
{
  #region Using directives

  using System;

  #endregion

  /// <summary>
  /// SAVAPI wrapper exception.
  /// </summary>
  public class SavapiException : Exception
  {
    #region Private fields

    private string message;

    #endregion

    #region Public interface

    /// <summary>
    /// SavapiException constructor.
    /// </summary>
    /// <param name="status">Status code</param>
    public SavapiException(Status status)
    {
      this.Code = status;
      // The text is built once here; Message returns it and ignores the base message.
      this.message = "Status: " + status.ToString();
    }

    /// <summary>
    /// SavapiException constructor.
    /// </summary>
    /// <param name="message">Custom module message</param>
    /// <param name="status">Status code</param>
    public SavapiException(string message, Status status)
    {
      this.Code = status;
      // The custom text is joined with no separator, so "Load failed" yields "Load failedStatus:
      // ...".
      this.message = message + "Status: " + status.ToString();
    }

    /// <summary>
    /// Exception message.
    /// </summary>
    public override string Message
    {
      get
      {
        return message;
      }
    }

    /// <summary>
    /// SavapiException status code.
    /// </summary>
    public Status Code
    {
      get;
      set;
    }
    #endregion
  }
}
