/*
 * Tracks whether a multi-level menu is open and which options it shows; Open and Close set that
 * flag and request a re-render, CloseOthers closes each option's submenu, and after any later
 * render while open the menu element receives focus.
 */
using ZenlaNia.Core.Essentials.Client.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace ZenlaNia.Core.Essentials.Client.Components.Common
{
    public partial class MultiMenu
    {
        [Parameter] public bool IsOpened { get; set; }
        [Parameter] public List<MultiMenuOption> Options { get; set; } = new(); // used as the list of options to display in the multimenu

        public void CloseCallback(MouseEventArgs args)
        {
            Close();
        }

        public void CloseOthers(MouseEventArgs args)
        {
            foreach (var option in Options)
            {
                // Options without a Ref are skipped, so only those with an attached reference get
                // closed.
                if (option.Ref != null) option.Ref.Close();
            }
        }

        ElementReference element;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if(!firstRender && IsOpened)
            {
                await element.FocusAsync();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        public void Close()
        {
            IsOpened = false;
            StateHasChanged();
        }

        public void Open()
        {
            IsOpened = true;
            StateHasChanged();
        }
    }
}
