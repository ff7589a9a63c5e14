/*
 * Dialog body showing Message that resolves its cascaded MudBlazor dialog: Submit closes it with
 * an Ok result of true, and Cancel cancels it.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.Dialogs
{
    public partial class ConfirmCloseDialog
    {
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }

        [Parameter]
        public string Message { get; set; }

        private void Submit()
        {
            MudDialog.Close(DialogResult.Ok(true));
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }
    }
}
