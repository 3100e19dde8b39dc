using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws the minimap's dots as one vertex-coloured mesh: a square for each unit of either team
/// (ground and sky) and for each camp, coloured by its side.
/// </summary>
public class MeshTest : MonoBehaviour {
	public static MeshTest _instance;
	public float dotSize = 3;
	public Color teamAColor = Color.green;
	public Color teamBColor = Color.red;
	public Color neutralColor = Color.white;
	
	private Mesh mesh;
	private List<Vector3> vertices = new List<Vector3>();
	private List<Color> colors = new List<Color>();
	private List<int> triangles = new List<int>();
	
	void Awake() {
		_instance = this;
		mesh = GetComponent<MeshFilter>().mesh;
	}
	
	void OnDestroy() {
		_instance = null;
	}
	
	/// <summary>
	/// Unit points are minimap positions; a camp's y is its side plus one (0 team B, 1 neutral,
	/// 2 team A) and its dot sits on the ground line.
	/// </summary>
	public void DrawPoints(Vector2[] teamA, Vector2[] teamB, Vector2[] teamA2, Vector2[] teamB2, Vector2[] camps) {
		vertices.Clear();
		colors.Clear();
		triangles.Clear();
		AddDots(teamA, teamAColor);
		AddDots(teamA2, teamAColor);
		AddDots(teamB, teamBColor);
		AddDots(teamB2, teamBColor);
		foreach(Vector2 camp in camps) {
			Color color = camp.y == 0 ? teamBColor : (camp.y == 2 ? teamAColor : neutralColor);
			AddDot(new Vector2(camp.x, 0), color);
		}
		mesh.triangles = new int[0];
		mesh.vertices = vertices.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();
	}
	
	private void AddDots(Vector2[] points, Color color) {
		foreach(Vector2 point in points) {
			AddDot(point, color);
		}
	}
	
	private void AddDot(Vector2 point, Color color) {
		int first = vertices.Count;
		vertices.Add(new Vector3(point.x - dotSize, point.y - dotSize, 0));
		vertices.Add(new Vector3(point.x - dotSize, point.y + dotSize, 0));
		vertices.Add(new Vector3(point.x + dotSize, point.y + dotSize, 0));
		vertices.Add(new Vector3(point.x + dotSize, point.y - dotSize, 0));
		for(int i = 0; i < 4; i++) {
			colors.Add(color);
		}
		triangles.AddRange(new int[] {first, first + 1, first + 2, first, first + 2, first + 3});
	}
}
