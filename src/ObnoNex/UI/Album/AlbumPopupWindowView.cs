/*
 * Popup view for the album window; it adds nothing to PopupWindowView beyond a parameterless
 * constructor.
 */
namespace ObnoNex.UI.Album
{
    using ElmeNex.Core.Utils;
    using UnityEngine;
    using ObnoNex.UI.Windows;
    
    /// <summary>
    /// Album popup window view.
    /// </summary>
    public class AlbumPopupWindowView : PopupWindowView
    {
   
        public AlbumPopupWindowView() : base()
        {
             
        }
    }
}
