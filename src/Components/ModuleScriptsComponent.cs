/*
 * Writes the Script text of every injected IModuleScript into the page as raw, unescaped markup,
 * skipping blank entries.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZenlaNia.Core.Essentials.Client.Models;

namespace ZenlaNia.Core.Essentials.Client.Components;

public class ModuleScriptsComponent : ComponentBase
{
	[Inject] private IEnumerable<IModuleScript>? ModuleScripts { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		base.BuildRenderTree(builder);

		if (ModuleScripts != null)
		{
			int i = 0;
			foreach (var script in ModuleScripts)
			{
				if (!string.IsNullOrWhiteSpace(script.Script))
				{
					// Sequence numbers count only emitted scripts, so each number follows the
					// script's position among the non-blank ones.
					builder.AddMarkupContent(i, script.Script);
					i++;
				}
			}
		}
	}
}
