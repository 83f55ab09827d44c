using UnityEngine;
 
/// <summary>
/// Static helpers that read the splat map of the single active terrain; a scene with no active
/// terrain cannot be queried.
/// </summary>
public class TerrainSurface {
	
	public static float[] GetTextureMix(Vector3 worldPos)
	{
		// returns an array containing the relative mix of textures
		// on the main terrain at this world position.
		// The number of values in the array will equal the number
		// of textures added to the terrain.
		
		Terrain terrain = Terrain.activeTerrain;
		TerrainData terrainData = terrain.terrainData;		
		Vector3 terrainPos = terrain.transform.position;
	 
		// calculate which splat map cell the worldPos falls within (ignoring y)
		int mapX = (int)(((worldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
		int mapZ = (int)(((worldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);
		
		// get the splat data for this cell as a 1x1xN 3d array (where N = number of textures)
		float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1 );
		
		// extract the 3D array data to a 1D array:
		float[] cellMix = new float[ splatmapData.GetUpperBound(2) + 1];

		// Each value is one texture's weight in this cell, in the same order as the terrain's
		// texture layers.
		for( int n=0; n < cellMix.Length; n++ )
		{
			cellMix[n] = splatmapData[ 0, 0, n ];
		}
		return cellMix;
	}

	public static int GetMainTexture (Vector3 worldPos)
	{
		// returns the zero-based index of the most dominant texture
		// on the main terrain at this world position.
		float[] mix = GetTextureMix(worldPos);
		// Starting at zero means a cell where every weight is zero reports texture 0.
		float maxMix  = 0;
		int maxIndex = 0;
		
		// loop through each mix value and find the maximum
		for( int n=0; n<mix.Length; n++ )
		{
			// Strict greater-than keeps the lowest index when two textures tie.
			if (mix[n] > maxMix)
			{
				maxIndex = n;
				maxMix = mix[n];
			}
		}
			
		return maxIndex;
	}
}
