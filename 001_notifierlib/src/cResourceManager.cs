/*
 * Looks up named strings in this assembly's notifierlib.src.Resources resources; the product name
 * it returns goes into registry key paths and task names.
 */
namespace notifierlib
{
  using System.Resources;

  public static class cResourceManager
  {
    private static readonly ResourceManager resourceManager = new ResourceManager("notifierlib.src.Resources", typeof(cResourceManager).Assembly);

    public static string LoadString(string name)
    {
      return resourceManager.GetString(name);
    }
  }
}
