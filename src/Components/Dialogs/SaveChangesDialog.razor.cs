/*
 * Save-changes prompt showing Message: Submit closes the cascaded dialog with
 * DialogResult.Ok(true), while Cancel returns a cancelled result.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.Dialogs
{
    public partial class SaveChangesDialog
    {
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        [Parameter] public string Message { get; set; }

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
