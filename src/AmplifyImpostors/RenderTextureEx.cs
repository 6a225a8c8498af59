/*
 * Gets a pooled temporary render texture with another texture's width, height, depth and format.
 * Other settings take GetTemporary's defaults, and the result must be returned with
 * RenderTexture.ReleaseTemporary.
 */
using UnityEngine;

namespace AmplifyImpostors
{
	public static class RenderTextureEx 
	{
		/// <summary>
		/// Get a temporary render texture copying the description of the object.
		/// Shortcut for GetTemporary(int,int,int=0,RenderTextureFormat=RenderTextureFormat.ARGB32,RenderTextureReadWrite=RenderTextureReadWrite.Default) 
		/// </summary>
		public static RenderTexture GetTemporary( RenderTexture renderTexture )
		{
			return RenderTexture.GetTemporary( renderTexture.width,renderTexture.height,renderTexture.depth,renderTexture.format );
		}
	}
}
