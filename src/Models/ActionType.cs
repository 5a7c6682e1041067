namespace NorlaFen.Models
{
    /// <summary>
    /// How a repair is carried out: by itself, by itself after the user agrees, or by the user.
    /// </summary>
    public enum ActionType
    {
        None,
        Auto,
        AutoWithConsent,
        UserAction
    }
}
