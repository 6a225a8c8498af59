/*
 * Calls Unity's non-public sprite outline generator through reflection. The editor type is
 * resolved by name on first use and cached. If it cannot be resolved, Type stays null and
 * GenerateOutline throws.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace AmplifyImpostors
{
	public static class SpriteUtilityEx
	{
		// use lazy types management. On loading, Unity deserialize our class before the UnityEditor.dll got loaded by the Editor.
		static private System.Type type;
		static public System.Type Type
		{
			get
			{
				if (type != null)
					return type;

				type = System.Type.GetType("UnityEditor.Sprites.SpriteUtility, UnityEditor");
				return type;
			}
		}
		
		public static void GenerateOutline(Texture2D texture, Rect rect, float detail, byte alphaTolerance, bool holeDetection, out Vector2[][] paths)
		{
			Vector2[][] argsPaths = new Vector2[0][];
			object[] args = new object[] {texture,rect,detail,alphaTolerance,holeDetection,argsPaths};
			Type.GetMethod("GenerateOutline", BindingFlags.Static | BindingFlags.NonPublic ).Invoke( null, args );
			// Invoke writes the out parameter back into the args array, so the result is read from
			// slot 5 afterwards.
			paths =  (Vector2[][])args[5];
		}
	}
}
