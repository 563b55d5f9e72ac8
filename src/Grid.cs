/*
 * Arranges the children of this transform in a near-square grid inside a rectangle of the given
 * size centered on the object. Reposition uses ceil(sqrt(n)) lines, scales every child to maxScale
 * divided by that count, and centers lines that are only partly filled. smallerLine decides which
 * edge the lines stack from. The ref, mult and size properties map the layout's row and column
 * axes onto world x and y, and MakeVectorRelative swaps them back for Left and Right. It also runs
 * in edit mode, and optionally every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Grid that places children in a grid, centered relatively to the parent transform .
/// </summary>
[ExecuteInEditMode]
public class Grid : MonoBehaviour {

	private float xMin
	{
		get {return transform.position.x - size.x * .5f;}
	}
	private float xMax
	{
		get {return transform.position.x + size.x * .5f;}
	}
	private float yMin
	{
		get {return transform.position.y - size.y * .5f;}
	}
	private float yMax
	{
		get {return transform.position.y + size.y * .5f;}
	}
	private float height
	{
		get {return size.y;}
	}
	private float width
	{
		get {return size.x;}
	}

	/// <summary>
	/// Start of the row axis: for Up rows stack upward from yMin, for Down downward from yMax, for
	/// Left leftward from xMax, and for Right rightward from xMin.
	/// </summary>
	private float refY
	{
		get {
			if (smallerLine == Direction.Up)
				return yMin;
			if (smallerLine == Direction.Down)
				return yMax;
			if (smallerLine == Direction.Left)
				return xMax;
			return xMin;
		}
	}

	private float multY
	{
		get {
			if (smallerLine == Direction.Up)
				return 1;
			if (smallerLine == Direction.Down)
				return -1;
			if (smallerLine == Direction.Left)
				return -1;
			return 1;
		}
	}
	private float sizeY
	{
		get {
			if (smallerLine == Direction.Up)
				return height;
			if (smallerLine == Direction.Down)
				return height;
			if (smallerLine == Direction.Left)
				return width;
			return width;
		}
	}

	private float refX
	{
		get {
			if (smallerLine == Direction.Up)
				return xMin;
			if (smallerLine == Direction.Down)
				return xMin;
			if (smallerLine == Direction.Left)
				return yMin;
			return yMin;
		}
	}
	private float sizeX
	{
		get {
			if (smallerLine == Direction.Up)
				return width;
			if (smallerLine == Direction.Down)
				return width;
			if (smallerLine == Direction.Left)
				return height;
			return height;
		}
	}

	public Direction smallerLine;

	public bool randomSmallerLine = true;

	/// <summary>
	/// Size of the Grid.
	/// </summary>
	public Vector2 size = Vector2.one;
	public bool repositionOnUpdate;

	public float maxScale = 1f;

	private Vector3 MakeVectorRelative(float relX, float relY, float z) {
		if (smallerLine == Direction.Down || smallerLine == Direction.Up)
			return new Vector3(relX,relY,z);
		return new Vector3(relY,relX,z);

	}

	public enum Direction {
		Up,
		Down,
		Left,
		Right
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.white;
		Gizmos.DrawLine(new Vector3(xMin, yMin, 0), new Vector3(xMax, yMin, 0));
		Gizmos.DrawLine(new Vector3(xMax, yMin, 0), new Vector3(xMax, yMax, 0));
		Gizmos.DrawLine(new Vector3(xMax, yMax, 0), new Vector3(xMin, yMax, 0));
		Gizmos.DrawLine(new Vector3(xMin, yMax, 0), new Vector3(xMin, yMin, 0));
	}

	[ContextMenu("Reposition")]
	public void Reposition()
	{
		if (randomSmallerLine) {
			// Picks one of the four directions; the int overload of Random.Range excludes the
			// upper bound, so Right+1 makes Right reachable.
			smallerLine = (Direction) Random.Range(0,(int)Direction.Right+1);
		}
		List<Transform> children = Utils.childrenList(transform);
		if (children.Count == 0) return;
		// Example: 7 children give rows = 3, itemScale = maxScale/3 and filledRows = 3. Columns
		// per row are 3, 3 and 1, so the last row's single item gets an offset of 1.5 cells and
		// sits in the middle.
		int rows = Mathf.CeilToInt(Mathf.Sqrt(children.Count));
		float itemScale = maxScale / rows;
		int filledRows = ((children.Count - 1)/rows) + 1;
		for(int row = 0; row < rows; row++)
		{
			float relY = refY + multY * sizeY * (row + 0.5f * (1 + rows - filledRows)) / rows;
			int columns = Mathf.Min((row + 1) * rows, children.Count) - row * rows;

			for(int col = 0; col < rows && (row * rows) + col < children.Count; col++)
			{
				float relX = refX + sizeX * (col+ 0.5f * (1 + rows - columns)) / rows;
				Transform trans = children[(row * rows) + col] ;
				trans.position = MakeVectorRelative(relX,relY,trans.position.z);
				trans.localScale = Vector3.one*itemScale;
			}

		}
	}
	void Update(){
		if (repositionOnUpdate) {
			Reposition();
		}
	}
}
