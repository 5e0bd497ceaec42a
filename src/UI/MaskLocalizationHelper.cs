using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// Anzeigenamen der Masken in der Sprache der Oberflaeche.
    /// </summary>
    public static class MaskLocalizationHelper
    {
        /// <summary>
        /// Der uebersetzte Name der Maske; ohne Uebersetzung ihr Name, bei einer Maske ohne Namen ihre Nummer.
        /// </summary>
        public static string GetLocalizedMaskName(ELODocMaskName mask)
        {
            if (mask == null)
                return string.Empty;
            if (string.IsNullOrEmpty(mask.Name))
                return "#" + mask.ID;
            return AppEngine.TranslateText(mask.Name, mask.Name);
        }
    }
}
