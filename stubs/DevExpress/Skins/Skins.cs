// Stand-in for DevExpress.Skins, DevExpress.LookAndFeel and DevExpress.XtraBars.Helpers.SkinHelper:
// the skins are a list of names; choosing one is remembered and announced, and changes no colours.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.Skins
{
    public class SkinContainer
    {
        internal SkinContainer(string name) { SkinName = name; }
        public string SkinName { get; }
    }

    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();

        /// <summary>The skin names offered.</summary>
        public IReadOnlyList<SkinContainer> Skins { get; } = new[]
        {
            "DevExpress Style", "DevExpress Dark Style", "Office 2019 Colorful", "Office 2016 Colorful",
            "Office 2013", "Visual Studio 2013 Light", "Visual Studio 2013 Dark", "Basic", "The Bezier", "Seven Classic", "Black", "Blue"
        }.Select(n => new SkinContainer(n)).ToList();
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public string SkinName { get; private set; } = "DevExpress Style";

        /// <summary>Takes the skin name and raises StyleChanged; the controls keep their look.</summary>
        public void SetSkinStyle(string skinName)
        {
            if (string.IsNullOrEmpty(skinName) || skinName == SkinName) return;
            SkinName = skinName;
            StyleChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler StyleChanged;
    }
}

namespace DevExpress.XtraBars.Helpers
{
    using DevExpress.LookAndFeel;

    public static class SkinHelper
    {
        /// <summary>Fills the gallery with one item per skin; a click chooses that skin.</summary>
        public static void InitSkinGallery(RibbonGalleryBarItem galleryItem, bool useDefaultCustomization)
        {
            var group = galleryItem.Gallery.Groups.FirstOrDefault();
            if (group == null) galleryItem.Gallery.Groups.Add(group = new GalleryItemGroup { Caption = "Standard" });
            group.Items.Clear();
            foreach (var skin in Skins.SkinManager.Default.Skins)
                group.Items.Add(new GalleryItem { Caption = skin.SkinName, Value = skin.SkinName, Checked = skin.SkinName == UserLookAndFeel.Default.SkinName });
            galleryItem.Gallery.ItemClick += (s, e) => UserLookAndFeel.Default.SetSkinStyle((string)e.Item.Value);
        }
    }
}
