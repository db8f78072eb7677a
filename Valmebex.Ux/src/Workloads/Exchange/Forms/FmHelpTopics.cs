namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    /// <summary>
    /// Help topics of the property pages, set on a page with SetHelpTopicId.
    /// </summary>
    public enum FmHelpTopics
    {
        ConfigurationExcMapiDiagnosis,
    }
}
