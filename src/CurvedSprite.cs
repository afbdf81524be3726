/*
 * Places a textured patch on the same sphere as a CurvedPlane. NormalizedSize and
 * NormalizedPosition are fractions of the plane's OriginalSize, and CreateSphereSprite turns them
 * into a mesh, a material copy and a Center. OnEnable shares the mesh with a MeshCollider when one
 * is present or added, and sorts the renderer just above the background plane. OnWillRenderObject
 * re-applies Color on each render, and OnDisable destroys the mesh and material.
 */
using UnityEngine;

public class CurvedSprite : MonoBehaviour 
{
	public Texture Sprite;
	public Vector2 NormalizedPosition;
	public Vector2 NormalizedSize;
	public CurvedPlane Projection;
	public float Bias;
	public Material SpriteMaterial;
	public Color Color;
	public System.Action<CurvedSprite> OnInitialized;
	public Vector3 Center;
	public bool _Collidable = true;

	// size of original sprite in pixels
	// better not to risk getting it from the actual texture, because it might differ from the initial one
	public Vector2 OriginalSize { 
		get { 
			return new Vector2(NormalizedSize.x * Projection.OriginalSize.x, NormalizedSize.y * Projection.OriginalSize.y); 
		} 
	}

	public bool Collidable
	{
		get
		{
			return _Collidable;
		}
		set
		{
			// The collider is toggled here as well as in OnEnable, so changing Collidable at
			// runtime takes effect at once.
			var col = gameObject.GetComponent<Collider>();
			if (col)
				col.enabled = value;
			_Collidable = value;
		}
	}

	void OnWillRenderObject()
	{
		var renderer = gameObject.GetComponent<Renderer>();
		// The material is a per-sprite copy made in CreateSphereSprite, so writing its color does
		// not tint other sprites.
		if (renderer && renderer.sharedMaterial != null)
			renderer.sharedMaterial.color = Color;
	}

	void OnEnable()
	{
		Mesh mesh;
		Material mat = null;
		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		if (filter == null)
			filter = gameObject.AddComponent<MeshFilter>();
		MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
		if (renderer == null)
			renderer = gameObject.AddComponent<MeshRenderer>();
		else
			mat = renderer.sharedMaterial;
		// With Bias 0 this is -31999, one above the CurvedPlane background.
		renderer.sortingOrder = CurvedPlane.BackgroundPlane + (int)Bias + 1;

		// The y fraction is flipped. For example, NormalizedPosition (0.5, 0.25) on a 4096 by 2048
		// plane gives a centre of (2048, 1536).
		Vector2 spriteCenter = new Vector2(NormalizedPosition.x * Projection.OriginalSize.x, (1 - NormalizedPosition.y) * Projection.OriginalSize.y);
		CreateSphereSprite(this, Projection, spriteCenter, Bias, SpriteMaterial, out mesh, ref mat);

		var collider = gameObject.GetComponent<Collider>();
		if (collider == null)
			collider = gameObject.AddComponent<MeshCollider>();
		// A collider of another type keeps its own shape; only a MeshCollider receives the sprite
		// mesh.
		if (collider is MeshCollider)
			((MeshCollider)collider).sharedMesh = mesh;
		collider.enabled = Collidable;

		filter.sharedMesh = mesh;
		renderer.sharedMaterial = mat;

		if (OnInitialized != null)
			OnInitialized(this);
	}

	void OnDisable()
	{
		Destroy(GetComponent<MeshFilter>().sharedMesh);
		Destroy(GetComponent<MeshRenderer>().sharedMaterial);
	}

	public static void CreateSphereSprite(CurvedSprite sprite, CurvedPlane proj, Vector2 position, float bias, Material spriteMat, out Mesh mesh, ref Material mat)
	{
		Vector2 spriteSize = new Vector2(sprite.NormalizedSize.x * sprite.Projection.OriginalSize.x, sprite.NormalizedSize.y * sprite.Projection.OriginalSize.y);
		
		var width = spriteSize.x;
		var height = spriteSize.y;
		var projWidth = proj.BackgroundWidth;
		var projHeight = proj.BackgroundHeight;

		sprite.Center = Vector3.zero;

		var ratio = width / projWidth;
		var horzAngle = proj.Angle * width / projWidth;

		// The mesh is four times as dense as the plane over the same span, and both counts are
		// scaled by the width ratio. A sprite 10% of the plane width, on a plane with 32 by 16
		// subdivisions, gets ceil(3.2)*4 = 16 columns and ceil(1.6)*4 = 8 rows.
		var horzSubdivisions = Mathf.CeilToInt(proj.HorizontalSubdivisions * ratio) * 4;
		var vertSubdivisions = Mathf.CeilToInt(proj.VerticalSubdivisions * ratio) * 4;

		// This works out to projWidth divided by proj.Angle in radians, the same radius
		// CurvedPlane uses before its Bias, so the sprite lies on the plane's sphere inside the
		// background.
		var horzRadius = width / (Mathf.Deg2Rad * horzAngle);
		var vertAngle = Mathf.Rad2Deg * projHeight / horzRadius;

		// Offsets are measured from the plane's centre: an x at half the plane width gives zero,
		// and one at the full width gives +Angle/2.
		var horzOffset = proj.Angle * (position.x / projWidth - 0.5f);
		var vertOffset = vertAngle * (position.y / projHeight - 0.5f);

		var subHorzAngle = horzAngle;
		var subVertAngle = Mathf.Rad2Deg * height / horzRadius;

		var horzStart = horzOffset - subHorzAngle / 2.0f;
		var vertStart = vertOffset - subVertAngle / 2.0f;
		var horzStep = subHorzAngle / horzSubdivisions;
		var vertStep = subVertAngle / vertSubdivisions;
		
		Mesh ret = new Mesh();
		Vector3[] vertices = new Vector3[(vertSubdivisions + 1) * (horzSubdivisions + 1)];
		Vector2[] uvs = new Vector2[(vertSubdivisions + 1) * (horzSubdivisions + 1)];
		int[] tris = new int[6 * vertSubdivisions * horzSubdivisions];
		
		for (int h = 0; h <= horzSubdivisions; ++h)
		{
			var hRot = Quaternion.AngleAxis(horzStart + h * horzStep, Vector3.up);
			var vAxis = hRot * Vector3.right;
			var hRad = hRot * Vector3.forward;
			for (int v = 0; v <= vertSubdivisions; ++v)
			{
				var vertex = Quaternion.AngleAxis(vertStart + vertStep * v, vAxis) * hRad * horzRadius;
				sprite.Center += vertex;
				vertices[h * (vertSubdivisions + 1) + v] = vertex;
				uvs[h * (vertSubdivisions + 1) + v] = new Vector2((float)h / horzSubdivisions, 1.0f - (float)v / vertSubdivisions);
			}
		}
		// Center is the average of all vertices in mesh-local space and is recomputed on every
		// build.
		sprite.Center /= vertices.Length;
		
		for (int h = 0; h < horzSubdivisions; ++h)
		{
			for (int v = 0; v < vertSubdivisions; ++v)
			{
				// 2----1
				// |\   |
				// | \  |
				// |  \ |
				// |   \|
				// 0----3
				tris[6 * (h * vertSubdivisions + v) + 0] = h * (vertSubdivisions + 1) + v;
				tris[6 * (h * vertSubdivisions + v) + 1] = (h + 1) * (vertSubdivisions + 1) + v;
				tris[6 * (h * vertSubdivisions + v) + 2] = h * (vertSubdivisions + 1) + 1 + v;
				
				tris[6 * (h * vertSubdivisions + v) + 3] = (h + 1) * (vertSubdivisions + 1) + v;
				tris[6 * (h * vertSubdivisions + v) + 4] = (h + 1) * (vertSubdivisions + 1) + 1 + v;
				tris[6 * (h * vertSubdivisions + v) + 5] = h * (vertSubdivisions + 1) + 1 + v;
			}
		}
		
		ret.vertices = vertices;
		ret.uv = uvs;
		ret.triangles = tris;

		ret.RecalculateBounds();
		
		mesh = ret;

		// mat is replaced with a fresh copy of spriteMat whatever was passed in.
		mat = Instantiate(spriteMat);
		mat.mainTexture = sprite.Sprite;
		mat.color = sprite.Color;
	}

	void OnDrawGizmos()
	{
		// don't draw in game mode
		if (Application.isEditor && !Application.isPlaying)
		{
			Mesh mesh;
			Material mat = null;

			Vector2 spriteCenter = new Vector2(NormalizedPosition.x * Projection.OriginalSize.x, (1 - NormalizedPosition.y) * Projection.OriginalSize.y);
			CreateSphereSprite(this, Projection, spriteCenter, Bias, SpriteMaterial, out mesh, ref mat);

			mat.SetPass(0);
			Graphics.DrawMeshNow(mesh, transform.position, transform.rotation);

			DestroyImmediate(mesh);
			DestroyImmediate(mat);
		}
	}
}
