namespace notifierlib
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using Microsoft.Win32;

  /// <summary>
  /// An offer's stored limits and run times: one subkey per offer under the product's key in the
  /// current user's registry.
  /// </summary>
  public class OfferRegistryOperations
  {
    public string OfferName { get; set; }
    public int MaxNoOfImpressions { get; set; }
    public int MaxNoOfImpressionsInDay { get; set; }
    public List<DateTime> NextRunTime { get; set; }

    private static string OfferKeyPath(string offerName)
    {
      return @"Software\" + cResourceManager.LoadString("PRODUCTNAME") + @"\" + offerName;
    }

    /// <summary>
    /// Returns null when nothing is stored for the offer.
    /// </summary>
    public static OfferRegistryOperations GetOfferDetails(string offerName)
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(OfferKeyPath(offerName)))
      {
        if (key == null)
          return null;
        string[] runTimes = (string[])key.GetValue(NotifierTags.NextRunTime, new string[0]);
        return new OfferRegistryOperations
        {
          OfferName = offerName,
          MaxNoOfImpressions = (int)key.GetValue(NotifierTags.MaxNoOfImpressions, 0),
          MaxNoOfImpressionsInDay = (int)key.GetValue(NotifierTags.MaxNoOfImpressionsInDay, 0),
          NextRunTime = runTimes.Select(t => GlobalFunctions.getDateTimeFromString(t, cGlobalSettings.strInstallDateTimeFormat)).ToList()
        };
      }
    }

    /// <summary>
    /// Writes the limits and run times only, so the offer's other stored values keep theirs.
    /// </summary>
    public static void UpdateOfferRegistry(OfferRegistryOperations details)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OfferKeyPath(details.OfferName)))
      {
        key.SetValue(NotifierTags.MaxNoOfImpressions, details.MaxNoOfImpressions, RegistryValueKind.DWord);
        key.SetValue(NotifierTags.MaxNoOfImpressionsInDay, details.MaxNoOfImpressionsInDay, RegistryValueKind.DWord);
        key.SetValue(NotifierTags.NextRunTime, details.NextRunTime.Select(t => t.ToString(cGlobalSettings.strInstallDateTimeFormat, CultureInfo.InvariantCulture)).ToArray(), RegistryValueKind.MultiString);
      }
    }
  }
}
