/*
 * Renders a labelled MudBlazor field that holds one closable chip per entry in Tags, followed by a
 * text input. Pressing Enter, NumpadEnter or Tab in the input proposes its trimmed text as a new
 * tag. The component never changes Tags itself: additions go out through TagAdded and removals
 * through TagRemoved, so the list only changes if the parent's handlers change it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.ChipInput;

public class ChipInput : ComponentBase
{
	private                 string _currentTag { get; set; }
	[Parameter] public      Variant Variant    { get; set; }
	[Parameter] public      string? Label      { get; set; }
	[Parameter] public List<string> Tags       { get; set; }
	[Parameter] public Action<string> TagRemoved { get; set; }
	[Parameter] public Action<string> TagAdded   { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudField>(0);
		builder.AddAttribute(1, "Label", Label);
		builder.AddAttribute(2, "Variant", Variant);
		builder.AddAttribute(3, "InnerPadding", false);
		builder.AddAttribute(4, "ChildContent", (RenderFragment) (fieldBuilder =>
		{
			fieldBuilder.OpenComponent<MudChipSet<string>>(5);
			fieldBuilder.AddAttribute(6, "AllClosable", true);
			fieldBuilder.AddAttribute(7, "Class", "chip-input");
			// The closed chip's text is passed on, so a removal is identified by tag text and not
			// by position.
			fieldBuilder.AddAttribute(8, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, chip => TagRemoved?.Invoke(chip.Text)));
			fieldBuilder.AddAttribute(9, "ChildContent", (RenderFragment) (chipsBuilder =>
			{
				// Tags must be non-null here, and the keydown handler's duplicate check also reads
				// it.
				foreach (var tag in Tags)
				{
					chipsBuilder.OpenComponent<MudChip<string>>(10);
					chipsBuilder.AddAttribute(11, "Text", tag);
					chipsBuilder.CloseComponent();
				}

				chipsBuilder.OpenElement(12, "input");
				chipsBuilder.AddAttribute(13, "class", "chip-input__input");
				chipsBuilder.AddAttribute(14, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, MonitorChipInput));
				chipsBuilder.AddAttribute(15, "value", BindConverter.FormatValue(_currentTag));
				// The text is bound on every input, so keydown reads it for Enter and Tab while the
				// input still has the focus.
				chipsBuilder.AddAttribute(16, "oninput", EventCallback.Factory.CreateBinder(this, value => _currentTag = value!, _currentTag));
				// This marks value as changed by the browser through the binder, so clearing
				// _currentTag is written back and the box empties.
				chipsBuilder.SetUpdatesAttributeName("value");
				chipsBuilder.AddAttribute(17, "b-cexngxbqfz");
				chipsBuilder.CloseElement();
			}));
			fieldBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private void MonitorChipInput(KeyboardEventArgs e)
	{
		var tagValue = _currentTag?.Trim();
		if (e.Code == "Enter" || e.Code == "NumpadEnter" || e.Code == "Tab")
		{
			// Blank text and duplicates are ignored; Contains is case-sensitive, so "red" is
			// accepted when "Red" is already a tag.
			if (!string.IsNullOrWhiteSpace(tagValue) && !Tags.Contains(tagValue))
			{
				TagAdded?.Invoke(tagValue);
				// The callback was created with this component as receiver, so it re-renders
				// afterwards and the input shows the cleared text.
				_currentTag = "";
			}
		}
	}
}
