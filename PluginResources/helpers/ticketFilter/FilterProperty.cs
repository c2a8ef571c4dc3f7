namespace PluginResources.helpers.ticketFilter
{
    /// <summary>
    /// What a filter chip filters on; None is the free-text search. The names are shown to the user
    /// split at capitals ("Date From").
    /// </summary>
    public enum FilterProperty
    {
        None,
        Status,
        Priority,
        Type,
        CreatedBy,
        AssignedTo,
        DateFrom,
        DateTo,
        RiskOwner,
        Category,
        MitigationStatus,
        RiskLikelihood,
        RiskConsequence,
        LevelOfRisk,
        ResidualLikelihood,
        ResidualConsequence,
        ResidualLevelOfRisk,
        OverallLevelOfRisk
    }
}
