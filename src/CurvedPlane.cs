/*
 * Builds the curved background surface. On enable, MeshFunc produces a fresh mesh and a material
 * copy, and it defaults to CreateSphereMesh when unset. The mesh and material go onto a MeshFilter
 * and MeshRenderer, which are added if missing. The renderer takes sortingOrder BackgroundPlane,
 * so renderers with higher orders sort over it. OnDisable destroys that mesh and material.
 * OnDrawGizmos builds, draws and destroys a temporary mesh on each gizmo pass.
 */
using UnityEngine;

public class CurvedPlane : MonoBehaviour 
{
	public const int BackgroundPlane = -32000;

	[SerializeField]
	Texture2D SceneTexture;
	public Vector2 OriginalSize;
	public int HorizontalSubdivisions = 32;
	public int VerticalSubdivisions = 16;
	public float Angle = 120.0f;
	public float Bias = 50.0f;
	public bool Spherical = true;
	public Material _Material = null;

	public float BackgroundWidth { get { return OriginalSize.x; } }
	public float BackgroundHeight { get { return OriginalSize.y; } }

	void Update()
	{
		
	}

	void OnEnable()
	{
		if (MeshFunc == null)
			MeshFunc = CreateSphereMesh;
		Mesh mesh;
		Material mat;
		MeshFunc(out mesh, out mat);
		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		if (filter == null)
			filter = gameObject.AddComponent<MeshFilter>();
		MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
		if (renderer == null)
			renderer = gameObject.AddComponent<MeshRenderer>();
		renderer.sortingOrder = BackgroundPlane;

		filter.sharedMesh = mesh;
		renderer.sharedMaterial = mat;
	}

	void OnDisable()
	{
		Destroy(GetComponent<MeshFilter>().sharedMesh);
		Destroy(GetComponent<MeshRenderer>().sharedMaterial);
	}

	delegate void MeshCreate(out Mesh mesh, out Material mat);

	void CreateSphereMesh(out Mesh mesh, out Material mat)
	{
		var width = BackgroundWidth;
		var height = BackgroundHeight;
		// The radius is chosen so that an arc of Angle degrees is as long as the texture width.
		// Width 4096 at 120° (2.094 rad) gives about 1956. Height 2048 then spans 2048/1956 rad,
		// about 60° vertically, so pixels keep the same scale both ways.
		var horzRadius = width / (Mathf.Deg2Rad * Angle);
		var horzAngle = Angle;
		var vertAngle = Mathf.Rad2Deg * height / horzRadius;

		var horzStart = -horzAngle / 2.0f;
		var vertStart = -vertAngle / 2.0f;
		var horzStep = horzAngle / HorizontalSubdivisions;
		var vertStep = vertAngle / VerticalSubdivisions;

		Mesh ret = new Mesh();
		// Vertices are stored column by column at index h*(VerticalSubdivisions+1)+v. With 32 by
		// 16 subdivisions that gives 33*17 = 561 vertices and 6*32*16 = 3072 triangle indices.
		Vector3[] vertices = new Vector3[(VerticalSubdivisions + 1) * (HorizontalSubdivisions + 1)];
		Vector2[] uvs = new Vector2[(VerticalSubdivisions + 1) * (HorizontalSubdivisions + 1)];
		Color[] colors = new Color[(VerticalSubdivisions + 1) * (HorizontalSubdivisions + 1)];
		int[] tris = new int[6 * VerticalSubdivisions * HorizontalSubdivisions];

		for (int h = 0; h <= HorizontalSubdivisions; ++h)
		{
			var hRot = Quaternion.AngleAxis(horzStart + h * horzStep, Vector3.up);
			var vAxis = hRot * Vector3.right;
			var hRad = hRot * Vector3.forward;
			for (int v = 0; v <= VerticalSubdivisions; ++v)
			{
				var vRot = Quaternion.AngleAxis(vertStart + vertStep * v, vAxis);
				// Bias pushes the surface outward past horzRadius. CurvedSprite meshes sit at
				// horzRadius itself, so they lie closer to the centre than this plane.
				vertices[h * (VerticalSubdivisions + 1) + v] = vRot * hRad * (horzRadius + Bias);
				uvs[h * (VerticalSubdivisions + 1) + v] = new Vector2((float)h / HorizontalSubdivisions, 1.0f - (float)v / VerticalSubdivisions);
				// The top and bottom rows get zero alpha and the other rows get opaque white. A
				// shader that reads vertex alpha therefore fades the plane out across its first
				// and last bands.
				if (v == 0 || v == VerticalSubdivisions)
				{
					colors[h * (VerticalSubdivisions + 1) + v] = new Color(1, 1, 1, 0); 
				}
				else
				{
					colors[h * (VerticalSubdivisions + 1) + v] = Color.white; 
				}
			}
		}

		// Each cell becomes two triangles, (h,v),(h+1,v),(h,v+1) and (h+1,v),(h+1,v+1),(h,v+1),
		// which share the diagonal between (h+1,v) and (h,v+1).
		for (int h = 0; h < HorizontalSubdivisions; ++h)
		{
			for (int v = 0; v < VerticalSubdivisions; ++v)
			{
				// 2----1
				// |\   |
				// | \  |
				// |  \ |
				// |   \|
				// 0----3
				tris[6 * (h * VerticalSubdivisions + v) + 0] = h * (VerticalSubdivisions + 1) + v;
				tris[6 * (h * VerticalSubdivisions + v) + 1] = (h + 1) * (VerticalSubdivisions + 1) + v;
				tris[6 * (h * VerticalSubdivisions + v) + 2] = h * (VerticalSubdivisions + 1) + 1 + v;

				tris[6 * (h * VerticalSubdivisions + v) + 3] = (h + 1) * (VerticalSubdivisions + 1) + v;
				tris[6 * (h * VerticalSubdivisions + v) + 4] = (h + 1) * (VerticalSubdivisions + 1) + 1 + v;
				tris[6 * (h * VerticalSubdivisions + v) + 5] = h * (VerticalSubdivisions + 1) + 1 + v;
			}
		}

		ret.vertices = vertices;
		ret.uv = uvs;
		ret.triangles = tris;
		ret.colors = colors;

		mesh = ret;

		if (_Material != null)
		{
			// A copy is made so that setting mainTexture leaves the shared material asset
			// unchanged, and OnDisable destroys the copy.
			mat = Instantiate(_Material);
			mat.mainTexture = SceneTexture;
		}
		else
			mat = null;
	}

	void CreateCylinderMesh(out Mesh mesh, out Material mat)
	{
		var startAngle = -Angle / 2.0f;
		var angleStep = Angle / HorizontalSubdivisions;

		var width = BackgroundWidth;
		var height = BackgroundHeight;

		var cylRadius = width / (Mathf.Deg2Rad * Angle);

		Mesh ret = new Mesh();
		// Each column has two vertices: the even index sits half the height above the centre line
		// and the odd index half below. The height is used directly, with no angular conversion.
		Vector3[] vertices = new Vector3[2 * (HorizontalSubdivisions + 1)];
		Vector2[] uvs = new Vector2[2 * (HorizontalSubdivisions + 1)];
		int[] tris = new int[6 * HorizontalSubdivisions];

		var pos = Quaternion.AngleAxis(startAngle, Vector3.up) * Vector3.forward * cylRadius;
		vertices[0] = pos + Vector3.up * height / 2;
		vertices[1] = pos - Vector3.up * height / 2;
		uvs[0] = new Vector2(0, 1);
		uvs[1] = new Vector2(0, 0);

		for (int i = 1; i <= HorizontalSubdivisions; ++i)
		{
			pos = Quaternion.AngleAxis(startAngle + i * angleStep, Vector3.up) * Vector3.forward * (cylRadius + Bias);
			vertices[i * 2] = pos + Vector3.up * height / 2;
			vertices[i * 2 + 1] = pos - Vector3.up * height / 2;
			uvs[i * 2] = new Vector2((float)i / HorizontalSubdivisions, 1);
			uvs[i * 2 + 1] = new Vector2((float)i / HorizontalSubdivisions, 0);
		}

		for (int i = 0; i < HorizontalSubdivisions; ++i)
		{
			// (i + 1) * 2 + 1----(i + 1) * 2
			//        |         /  |
			//        |   \    /   |
			//        |    \  /    |
			//        |     \/     |
			//        |     /\     |
			//        |    /  \    |
			//        |   /    \   |
			//        | /        \ |
			//   i * 2 + 1------i * 2
			tris[i * 6] = i * 2;
			tris[i * 6 + 1] = i * 2 + 2;
			tris[i * 6 + 2] = i * 2 + 1;
			
			tris[i * 6 + 3] = i * 2 + 2;
			tris[i * 6 + 4] = i * 2 + 3;
			tris[i * 6 + 5] = i * 2 + 1;
		}

		ret.vertices = vertices;
		ret.uv = uvs;
		ret.triangles = tris;

		mesh = ret;

		if (_Material != null)
		{
			mat = Instantiate(_Material);
			mat.mainTexture = SceneTexture;
		}
		else
			mat = null;
	}

	void OnDrawGizmos()
	{
		// Clamping to at least one keeps the step divisions finite and the arrays non-empty.
		if (HorizontalSubdivisions < 1)
			HorizontalSubdivisions = 1;
		if (VerticalSubdivisions < 1)
			VerticalSubdivisions = 1;

		if (MeshFunc == null)
			MeshFunc = CreateSphereMesh;

		Mesh mesh;
		Material mat;

		MeshFunc(out mesh, out mat);

		if (mat != null)
			mat.SetPass(0);
		Graphics.DrawMeshNow(mesh, transform.localToWorldMatrix);

		// The mesh and material are rebuilt on every gizmo pass, so they are destroyed at once
		// instead of piling up.
		DestroyImmediate(mesh);
		if (mat != null)
			DestroyImmediate(mat);
	}

	MeshCreate MeshFunc = null;
}
