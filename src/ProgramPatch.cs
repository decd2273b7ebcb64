/*
 * A prefix skips Program.OnKey while the window is capturing typing, and a postfix renders the
 * window after each thread-safe UI draw.
 */
using HarmonyLib;
using KSA;

namespace OemLoader;

[HarmonyPatch(typeof(Program))]
internal static class ProgramPatch
{
    [HarmonyPatch(nameof(Program.OnKey))]
    [HarmonyPrefix]
    static bool OnKeyPrefix()
    {
        return OemLoader.Instance?.Window.Typing != true;
    }

    [HarmonyPatch(nameof(Program.OnDrawUiThreadSafe))]
    [HarmonyPostfix]
    static void AfterGuiThreadSafe()
    {
        OemLoader.Instance?.Window.Render();
    }
}
