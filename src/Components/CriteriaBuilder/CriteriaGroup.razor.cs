using System;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using ZenlaNia.Core.CriteriaModule.Shared;

namespace ZenlaNia.Core.Essentials.Client.Components.CriteriaBuilder
{
    public partial class CriteriaGroup
    {
        #region Props
        /// <summary>
        /// Root of the tree the group renders; a null node is drawn as an empty criteria item
        /// rather than failing.
        /// </summary>
        [Parameter]
        public ExpressionFactory.CriteriaNode CriteriaNode { get; set; }

        [Parameter]
        public Action OnSave { get; set; }
        #endregion
        #region Private
        
        /// <summary>
        /// Label shown on the read-only debug field.
        /// </summary>
        private string label = "Enter value";
        #endregion
    }
}
