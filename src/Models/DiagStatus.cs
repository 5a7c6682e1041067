namespace NorlaFen.Models
{
    /// <summary>
    /// State of one step on the progress page.
    /// </summary>
    public enum DiagStatus
    {
        InProgress,
        Succeeded,
        Failed
    }
}
