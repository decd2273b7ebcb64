// Stand-in for the menu mod (ModMenu): marks the static method that draws a mod's entry in the menu.
namespace ModMenu;

[AttributeUsage(AttributeTargets.Method)]
public class ModMenuEntryAttribute : Attribute
{
    public ModMenuEntryAttribute(string name) { }
}
