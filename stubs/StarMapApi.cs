// Stand-in for the mod loader's API (StarMap.API): the attributes by which the loader finds a mod and the methods it calls.
namespace StarMap.API;

[AttributeUsage(AttributeTargets.Class)]
public class StarMapModAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Method)]
public class StarMapImmediateLoadAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Method)]
public class StarMapAllModsLoadedAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Method)]
public class StarMapUnloadAttribute : Attribute { }
