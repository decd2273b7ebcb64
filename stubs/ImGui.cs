// Stand-in for the engine's ImGui binding (Brutal.ImGuiApi), headless since no renderer can be had here: each widget
// adds to Lines the line a screen would show, and takes this frame's user input from Input, keyed by widget label
// (a button, checkbox or menu item there is clicked; a text field gets the value; a slider is dragged to the value,
// 0 to 1 of its range).
using System.Globalization;
using System.Text;
using Brutal.Numerics;

namespace Brutal.ImGuiApi;

public enum ImGuiCond { Once }

public enum ImGuiDataType { U64 }

[Flags]
public enum ImGuiSliderFlags { AlwaysClamp = 1, NoRoundToFormat = 2 }

public class ImGuiIO
{
    public bool WantCaptureKeyboard;
}

public class ImInputString(int capacity, ReadOnlySpan<byte> initial)
{
    private string _text = Encoding.UTF8.GetString(initial);

    internal void Set(string text) => _text = text.Length < capacity ? text : text[..(capacity - 1)];

    public override string ToString() => _text;
}

public static unsafe class ImGui
{
    public static readonly List<string> Lines = new();
    public static readonly Dictionary<string, string> Input = new();
    private static readonly ImGuiIO IO = new();
    private static bool _windowTyped;

    public static void NewFrame()
    {
        Lines.Clear();
        Input.Clear();
        IO.WantCaptureKeyboard = false;
    }

    public static ImGuiIO GetIO() => IO;

    public static void SetNextWindowSize(float2 size, ImGuiCond cond) { }

    public static void SetNextWindowSizeConstraints(float2 min, float2 max) { }

    public static bool Begin(string title, ref bool open)
    {
        _windowTyped = false;
        Lines.Add($"== {title} ==");
        return true;
    }

    public static void End() { }

    /// <summary>True in a frame in which a text field of the current window was typed into.</summary>
    public static bool IsWindowFocused() => _windowTyped;

    public static void Text(string text) => Lines.Add(text);

    public static void TextColored(float4 colour, string text) => Lines.Add(text);

    public static bool Button(string label)
    {
        Lines.Add($"[{label}]");
        return Input.ContainsKey(label);
    }

    public static bool Checkbox(string label, ref bool value)
    {
        bool clicked = Input.ContainsKey(label);
        if (clicked) value = !value;
        Lines.Add($"[{(value ? "x" : " ")}] {label}");
        return clicked;
    }

    public static bool InputTextWithHint(string label, string hint, ImInputString text)
    {
        bool typed = Input.TryGetValue(label, out string? value);
        if (typed)
        {
            text.Set(value!);
            _windowTyped = IO.WantCaptureKeyboard = true;
        }
        string shown = text.ToString();
        Lines.Add($"{label}: {(shown == "" ? hint : shown)}");
        return typed;
    }

    public static bool SliderScalar(string label, ImGuiDataType type, void* data, void* min, void* max, string format, ImGuiSliderFlags flags)
    {
        ulong low = *(ulong*)min, high = *(ulong*)max;
        bool dragged = Input.TryGetValue(label, out string? value);
        if (dragged)
            *(ulong*)data = low + (ulong)(Math.Clamp(double.Parse(value!, CultureInfo.InvariantCulture), 0, 1) * (high - low));
        Lines.Add($"{label}: {*(ulong*)data}");
        return dragged;
    }
}
