using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using ECMCommander.Interfaces;

namespace ECMCommander.UI
{
    /// <summary>
    /// Display names of the masks in the language of the user interface.
    /// </summary>
    public static class MaskLocalizationHelper
    {
        /// <summary>
        /// The translated name of the mask; without a translation its name, for a mask without a name its number.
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
