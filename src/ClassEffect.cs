/*
 * Mesh-vertex animations for a rectangular mask: each UpdateEffect reads a mesh's vertices, moves
 * some of them according to the time elapsed since the inherited startTime, and writes the array
 * back. The circle variant sweeps through eight timed segments. The three side-to-side variants
 * first run the base update, then slide the vertices listed in arrIndices along one axis.
 */
using UnityEngine;


public class RectMaskEffectUpdateCircle : RectMaskEffectUpdate
{	
	private float timePerTriangle;
	
	private float percent;
	
	private int index;
	
	private Vector3[] vertices;

	/// <summary>
	/// Splits totalTime into eight equal segments, one for each case of the switch in UpdateEffect;
	/// totalTime 4 gives 0.5 per segment.
	/// </summary>
	public RectMaskEffectUpdateCircle(float startTime, float totalTime, float halfHeight, float halfWidth) : base (startTime, totalTime, halfHeight, halfWidth)
	{
		timePerTriangle = totalTime*1.0f/8.0f;
	}

	public override void UpdateEffect (Mesh mesh)
	{
		deltaTime = Time.time - startTime;

		vertices = mesh.vertices;

		// percent is the progress within the current segment and index is the 1-based segment
		// number; timePerTriangle 0.5 and deltaTime 1.2 give percent 0.4 and index 3.
		percent = (deltaTime%timePerTriangle)/timePerTriangle;

		index = (int)(deltaTime/timePerTriangle) + 1;

		// The switch tests index, not i, so every vertex from 1 to index gets the current
		// segment's formula; with index 3, vertices 1, 2 and 3 all get y = -halfHeight*percent.
		// Once index passes 8, no case matches and the vertices stay as read.
		for (int i=1; i<=index;i++)
		{
			switch (index)
			{
				case 1:
					vertices[i].x = halfWidth*percent;
					break;
				case 2:
					vertices[i].y = halfHeight - halfHeight*percent;
					break;
				case 3:
					vertices[i].y = -halfHeight*percent;;
					break;
				case 4:
					vertices[i].x = halfWidth*(1.0f-percent);
					break;
				case 5:
					vertices[i].x = -halfWidth*percent;
					break;
				case 6:
					vertices[i].y = -halfHeight + halfHeight*percent;
					break;
				case 7:
					vertices[i].y = halfHeight*percent;
					break;
				case 8:
					vertices[i].x = -halfWidth + halfWidth*percent;
					break;
			}
		}
		
		// Unity's mesh.vertices hands out a copy, so the edits take effect only when the array is
		// assigned back.
		mesh.vertices = vertices;
	}
}

public class RectMaskEffectUpdateBToT : RectMaskEffectUpdateSideToSide
{
	public RectMaskEffectUpdateBToT(float startTime, float totalTime, float halfHeight, float halfWidth) : base (startTime, totalTime, halfHeight, halfWidth)
	{
		// The index sets go into inherited fields; the vertices actually moved each frame are the
		// ones in arrIndices after base.UpdateEffect has run.
		arrIndicesFirst = new int[]{4,5,6};
		
		arrIndicesAfter = new int[]{0,3,4,5,6,7};
	}
	
	public override void UpdateEffect (Mesh mesh)
	{
		base.UpdateEffect (mesh);
		
		Vector3[] vertices = mesh.vertices;

		foreach (int i in arrIndices)
		{
			// Maps elapsed time linearly onto y: deltaTime 0 gives -halfHeight, deltaTime equal to
			// halfTotalTime gives 0, and twice halfTotalTime gives +halfHeight.
			vertices[i].y = ((deltaTime-halfTotalTime)/halfTotalTime)*halfHeight;
		}
		
		mesh.vertices = vertices;
	}
}

public class RectMaskEffectUpdateLToR : RectMaskEffectUpdateSideToSide
{
	public RectMaskEffectUpdateLToR(float startTime, float totalTime, float halfHeight, float halfWidth) : base (startTime, totalTime, halfHeight, halfWidth)
	{
		arrIndicesFirst = new int[]{6,7,8};
		
		arrIndicesAfter = new int[]{0,1,5,6,7,8,9};
	}
	
	public override void UpdateEffect (Mesh mesh)
	{
		base.UpdateEffect (mesh);
		
		Vector3[] vertices = mesh.vertices;
	
		foreach (int i in arrIndices)
		{
			// The same linear map applied to x: -halfWidth at deltaTime 0, and 0 at halfTotalTime.
			vertices[i].x = ((deltaTime-halfTotalTime)/halfTotalTime)*halfWidth;
		}
		
		mesh.vertices = vertices;
	}
}

public class RectMaskEffectUpdateRToL : RectMaskEffectUpdateSideToSide
{
	public RectMaskEffectUpdateRToL(float startTime, float totalTime, float halfHeight, float halfWidth) : base (startTime, totalTime, halfHeight, halfWidth)
	{
		arrIndicesFirst = new int[]{2,3,4};
		
		arrIndicesAfter = new int[]{0,1,2,3,4,5,9};
	}
	
	public override void UpdateEffect (Mesh mesh)
	{
		base.UpdateEffect (mesh);
		
		Vector3[] vertices = mesh.vertices;
		
		foreach (int i in arrIndices)
		{
			// The reversed map: x starts at +halfWidth when deltaTime is 0 and reaches 0 at
			// halfTotalTime, so the edge travels right to left.
			vertices[i].x = ((halfTotalTime-deltaTime)/halfTotalTime)*halfWidth;
		}
		
		mesh.vertices = vertices;
	}
}
