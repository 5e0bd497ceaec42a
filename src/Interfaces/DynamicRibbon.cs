namespace ECMCommander.Interfaces.Ribbon
{
    /// <summary>
    /// A dynamically created ribbon button; its click runs the script OnAction.
    /// </summary>
    public class Button
    {
        /// <summary>Name or source of the script that the click runs.</summary>
        public string OnAction { get; set; }
    }
}
