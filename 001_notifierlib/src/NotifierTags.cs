/*
 * Fixed string keys for per-offer notifier data, such as impression limits and counts, next and
 * last run times, the last offer shown, and group and step identifiers. Keeping them as constants
 * means every reader and writer spells them the same way.
 */
namespace notifierlib
{
  public class NotifierTags
  {
    public const string EventSource = "EventSource";
    public const string MaxNoOfImpressions = "MaxNoOfImpressions";
    public const string MaxNoOfImpressionsInDay = "MaxNoOfImpressionsInDay";
    public const string TotalImpressionsShown = "TotalImpressionsShown";
    public const string TotalImpressionsShownInDay = "TotalImpressionsShownInDay";
    public const string NextRunTime = "NextRunTime";
    public const string LastRunTime = "LastRunTime";
    public const string LastOfferNameShown = "LastOfferNameShown";
    public const string GroupID = "GroupID";
    public const string OfferNamesInGroup = "OfferNamesInGroup";
    public const string NextRunOfferNames = "NextRunOfferNames";
    public const string StepID = "StepID";
    public const string LastOfferShownID = "LastOfferShownID";
  }
}
