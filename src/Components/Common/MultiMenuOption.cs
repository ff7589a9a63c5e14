/*
 * One menu entry with a label, color, click action and child options that can nest into submenus.
 */
using MudBlazor;

namespace ZenlaNia.Core.Essentials.Client.Components.Common;

public class MultiMenuOption
{
    public List<MultiMenuOption>? Options { get; set; }
    public string? Name { get; set; }
    public Action? OnClickCallback { get; set; }
    public Color Color { get; set; }
    public MultiMenuItem? Ref { get; set; }
}
