using UnityEngine;

namespace branoren
{
	[ExecuteInEditMode]
	public class GradientSprite : MonoBehaviour
	{
		public Color topColor 	= Color.blue;
		public Color bottomColor = Color.white;
	
		public void Start()
		{
			Mesh mesh = new Mesh();
		
			// A 4 by 1.154 quad; the top two vertices take topColor and the bottom two
			// bottomColor.
			mesh.vertices = new Vector3[] { 
				new Vector3(-2.0f, 0.577f, 1), 
				new Vector3(+2.0f, 0.577f, 1), 
			    new Vector3(-2.0f, -0.577f, 1),
				new Vector3(+2.0f, -0.577f, 1)};
		
			mesh.colors = new Color[] {topColor, topColor, bottomColor, bottomColor};
		
			mesh.triangles = new int[] {0, 1, 2, 1, 3, 2};

			// The shader only passes vertex position and color through, so the mesh colors show as
			// a gradient.
			Material matVertexColor = new Material ("Shader \"Vertex Color Only\"{Subshader{BindChannels{Bind \"vertex\", vertex Bind \"color\", color}Pass{}}}");		
		
			GameObject plane = new GameObject("Gradient Plane", typeof(MeshFilter), typeof(MeshRenderer));
			// Start runs again in the editor, so the plane is never saved with the scene and
			// planes don't pile up there.
			plane.hideFlags = HideFlags.DontSaveInEditor;
		
			plane.GetComponent<MeshFilter>().mesh = mesh;
			plane.GetComponent<Renderer>().material = matVertexColor;
		}
	}
}
