/*
 * A marker attribute with no data, for a PropertyDrawer registered to this type.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute {
	
	public EnumFlagsAttribute() {
	}
}
