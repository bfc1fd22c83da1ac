using System;

/// <summary>
/// Marks the field whose value names an entry by default.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DefaultNameField : Attribute
{
}
