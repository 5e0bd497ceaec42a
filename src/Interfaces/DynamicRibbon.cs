namespace ECMCommander.Interfaces.Ribbon
{
    /// <summary>
    /// Ein dynamisch angelegter Ribbon-Button; sein Klick fuehrt das Skript OnAction aus.
    /// </summary>
    public class Button
    {
        /// <summary>Name oder Quelltext des Skripts, das der Klick ausfuehrt.</summary>
        public string OnAction { get; set; }
    }
}
