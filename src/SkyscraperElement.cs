/*
 * Sets the 2 × 2.5 grid cell and the four type codes, 0 to 3, that rows use to index counts,
 * weights and prefabs.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tower/SkyscraperElement")]
public class SkyscraperElement : ObjectBase
{			
	public static readonly Vector3 itemSize  = new Vector3(2.0f, 2.5f, 1.0f);
	public static readonly int EmptyItem	= 0;	
	public static readonly int Balcony		= 1;
	public static readonly int DrawerItem	= 2;
	public static readonly int HoleItem		= 3;
	
	public const int ItemCount = 4;
	
	public int type = -1;
}
