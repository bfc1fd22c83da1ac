/*
 * Marker attribute with no members, allowed more than once on classes, constructors, methods,
 * properties and fields.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
public class LockedInEditor : Attribute
{
}
