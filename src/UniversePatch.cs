/*
 * Patches Universe. A prefix draws the loaded trajectory before each render when drawing is
 * enabled, and a transpiler changes how a delta-time field is read.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using KSA;

namespace OemLoader;

[HarmonyPatch(typeof(Universe))]
internal static class UniversePatch
{
    [HarmonyPatch(nameof(Universe.ApplyVehicleSolvers))]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> ApplyVehicleSolversTranspiler(IEnumerable<CodeInstruction> instructions)
    {
        // Finds the first load of _nextPlayerDeltaTime and calls Math.Abs on the loaded value, so
        // the solver sees its magnitude. The lambda only selects the double overload.
        return new CodeMatcher(instructions)
            .MatchStartForward(
                CodeMatch.LoadsField(AccessTools.Field(typeof(Universe), "_nextPlayerDeltaTime"))
            )
            .InsertAfter(
                CodeInstruction.Call(() => Math.Abs(0d))
            )
            .InstructionEnumeration();
    }

    [HarmonyPatch(nameof(Universe.OnPreRender))]
    [HarmonyPrefix]
    static void OnPreRenderPrefix(Viewport inViewport)
    {
        if (OemLoader.Instance?.Window is not { } window ||
            window.ParentBody is not { } body ||
            window.Ephemeris is not { } ephemeris ||
            !window.DrawRealTrajectory) return;

        ephemeris.DrawTrajectory(inViewport, body, new(0, 55, 255, 255));
    }
}
