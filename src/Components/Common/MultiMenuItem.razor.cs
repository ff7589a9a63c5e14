using ZenlaNia.Core.Essentials.Client.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace ZenlaNia.Core.Essentials.Client.Components.Common
{
    public partial class MultiMenuItem
    {
        [Parameter] public MultiMenuOption MenuOption { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> MenuOpened { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> CloseCallback { get; set; }
        public bool IsOpen { get; set; }

        public void OnClickEvent(MouseEventArgs args)
        {
            // Call the internal callback (usually navigating)
            if (MenuOption.OnClickCallback != null)
            {
                MenuOption.OnClickCallback();

                // Runs after the item's own action, so the whole menu closes once the action has
                // run.
                CloseCallback.InvokeAsync(args);
            }
            else if (MenuOption.Options != null)
            {
                // Register that this item wants to open or close the submenu
                var wasOpen = IsOpen;
                MenuOpened.InvokeAsync(args);

                // Toggles from the state before the siblings (this item among them) were closed, so
                // clicking an open item closes it again.
                IsOpen = !wasOpen;

                StateHasChanged();
            }
            else
            {
                // Because this is triggered by a mouseclick
                // the parent knows to close itself
                CloseCallback.InvokeAsync(args);
            }
        }

        public void CloseOthers(MouseEventArgs args)
        {
            // Mirrors MultiMenu.CloseOthers one level down; only items with a non-null Options
            // list open submenus, so this never runs for a leaf.
            foreach (var option in MenuOption.Options)
            {
                if (option.Ref != null) option.Ref.Close();
            }
        }

        /// <summary>
        /// Used to close the current submenu once a new one is about to open
        /// </summary>
        public void Close()
        {
            IsOpen = false;
            StateHasChanged();
        }
    }
}
