/*
 * A flyout menu entry: its text, icon, target page name, and an optional social media link.
 */
namespace DalvoVel.Models
{
    /// <summary>
    /// An item of the flyout menu
    /// </summary>
    public class MenuItem
    {
        public string Icon { get; set; }
        public string PageName { get; set; }
        public string Title { get; set; }
        public PersistenceDependency PersistenceDependency { get; set; }
        public string ItemSelectColour { get; set; }
        public SocialMediaItem SocialMediaItem { get; set; }
        public bool IsSocialMediaItem { get; set; }
    }
}
