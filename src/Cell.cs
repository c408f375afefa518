/*
 * Plain data holder for one board square: ID, position, occupant and neighbouring cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cell : MonoBehaviour {
	public Vector3 Position;
	public Vector2 CellID;
	public bool WinningCell;
	public GameObject occupiedPiece;
	public bool IsOccupied;
	public GameObject CellMesh;
	public List<Cell> SurroundingCells;
	public bool IsThrone;
	public int moveRating;
}
