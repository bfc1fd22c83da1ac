/*
 * An attribute that can be placed several times on a member, each naming one type.
 * GetRequiredTypes gathers the types of every RequireType on a field, inherited ones included.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

[AttributeUsage(AttributeTargets.Class |AttributeTargets.Constructor |AttributeTargets.Method |AttributeTargets.Property |AttributeTargets.Field, AllowMultiple=true)]
public class RequireType : Attribute
{
	public Type type;
	
	public RequireType(Type t)
	{
		type = t;
	}
	
	public static List<Type> GetRequiredTypes(FieldInfo field) {
		List<Type> types = new List<Type>();
		
		Attribute[] attrs = Attribute.GetCustomAttributes(field, true);
		
		for(int i=0;i<attrs.Length;i++) {
			
			if(attrs[i] is RequireType) {
				RequireType requireType = (RequireType)attrs[i];
				types.Add(requireType.type);
			}
		}
		
		return types;
	}
}
