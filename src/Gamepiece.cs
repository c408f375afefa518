using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single board piece: tracks its cell, owner (1 defenders and king, 2 attackers), and the cells
/// it may move to.
/// </summary>
public class Gamepiece : MonoBehaviour {

	public Cell CurrentCell;
	public Cell LastCell;
	public Gameboard GameBoard;
	public bool IsSelected;
	public int PlayerNumber;
	public bool IsKing;
	public List<Cell> PossibleMoves = new List<Cell>();

	Animation animation;

	void Start () {
		animation = GetComponent<Animation>();
        //We get our gameboard from our gameboard component before activating our idle animation.
        GameBoard = GameObject.FindGameObjectWithTag("Gameboard").GetComponent<Gameboard>();
        Animate("Start");
	}

	public void Animate(string clipName)
    {
		if(clipName == "Start"){
			// A random start point keeps idle animations from playing in lockstep across pieces.
			animation["idle-01"].normalizedTime = Random.Range(0f, 1f);
			animation.Play("idle-01");
			
		}
		else
			animation.Play(clipName);
	}

    // Update is called once per frame
    void Update () {
		

	}
	//When selected
	public void Select()
	{
		IsSelected = true;
		//We get the possible moves and save the data in a list that holds the cells that our piece can move to.
		FindPossibleMoves(CurrentCell.CellID, PlayerNumber > 1? Camera.main.gameObject.GetComponent<GameManager>().Player2Color 
			: Camera.main.gameObject.GetComponent<GameManager>().Player1Color);
	}
    //When Deselected
	public void Deselect()
	{
		IsSelected = false;
		//Passes white information to our FindPossibleMoves
		//and save the result to our PossibleMoves list
		FindPossibleMoves(CurrentCell.CellID, Color.white);
		//Loops through our PossibleMoves list 
		foreach(Cell cells in PossibleMoves)
        {
			//and checks to see if the cell currently selected is the cell in the loop it is on
			//for each player and king.
			if (cells.CellID == CurrentCell.CellID && PlayerNumber == 2)
			{
				cells.CellMesh.GetComponent<MeshRenderer>().material.color = Camera.main.gameObject.GetComponent<GameManager>().Player2Color;
			}
			else if (cells.CellID == CurrentCell.CellID && PlayerNumber == 1 && IsKing == false)
            {
				cells.CellMesh.GetComponent<MeshRenderer>().material.color = Camera.main.gameObject.GetComponent<GameManager>().Player1Color;
            }
			else if (cells.CellID == CurrentCell.CellID && IsKing == true)
            {
				cells.CellMesh.GetComponent<MeshRenderer>().material.color = Camera.main.gameObject.GetComponent<GameManager>().KingColor;
            }
			else
            {
				//Otherwise our cell is white.
				cells.CellMesh.GetComponent<MeshRenderer>().material.color = Color.white;
            }
        }
		
		// The list is replaced rather than cleared, since FindPossibleMoves only appends.
		PossibleMoves = new List<Cell>();

	}
	//This is used for capturing
	public List<Gamepiece> SurroundingEnemies(Gamepiece gamepiece)
	{
		List<Gamepiece> tempList = new List<Gamepiece>();
		foreach (Cell cells in gamepiece.CurrentCell.SurroundingCells)
		{
			if (cells.IsOccupied && (cells.occupiedPiece.GetComponent<Gamepiece>().PlayerNumber != PlayerNumber))
			{
				tempList.Add(cells.occupiedPiece.GetComponent<Gamepiece>());
			}
		}
		return tempList;
	}
	//Huge function that finds all possible moves for our game pieces
	//Passes our current position and the color we want to highlight our possible move cells with.
	public List<Cell> FindPossibleMoves(Vector2 currPos, Color highlightColor)
	{
		//We use 4 FOR loops to loop in 4 different directions.

		//The reason for the many if-Statements within the FOR loops is because of the game's rules.
		//First finding the possible up directions
		for (int z = (int)currPos.y; z < GameBoard.GameboardCells.GetLength(1); z++)
		{
			//If we are at the edge of our game board. we break
			if (z == GameBoard.GameboardCells.GetLength(1) - 1)
			{
			
				// Attackers stop short of a corner winning cell at the board edge.
				if(GameBoard.GameboardCells[(int)currPos.x, z].WinningCell  && PlayerNumber == 2)
                {
					break;
                }
					//otherwise we set the possible move cell to our current pieces color and add it to our move list.
					GameBoard.GameboardCells[(int)currPos.x, z].CellMesh.GetComponent<MeshRenderer>().material.color
						= highlightColor;
				
				PossibleMoves.Add(GameBoard.GameboardCells[(int)currPos.x, z]);
				break;
			}

			//This if statements checks for if there is a cell in the way and if that cell is the throne.
			//If it is we set the color, add to our list, and break. 
			if (GameBoard.GameboardCells[(int)currPos.x, z + 1].IsThrone)
			{
				GameBoard.GameboardCells[(int)currPos.x, z].CellMesh.GetComponent<MeshRenderer>().material.color
					= highlightColor;
				PossibleMoves.Add(GameBoard.GameboardCells[(int)currPos.x, z]);
				break;
			}

			//If the cell above isn't occupied. 
			if (!GameBoard.GameboardCells[(int)currPos.x, z + 1].IsOccupied)
			{
				//We check to see if the cell at this position isn't the same reference as the current cell.
				if (GameBoard.GameboardCells[(int)currPos.x, (int)currPos.y] != GameBoard.GameboardCells[(int)currPos.x, z])
				{
					//if this if the first cell in this direction we also assign the cell color and add it to our list.
					GameBoard.GameboardCells[(int)currPos.x, z].CellMesh.GetComponent<MeshRenderer>().material.color = highlightColor;
					
					PossibleMoves.Add(GameBoard.GameboardCells[(int)currPos.x, z]);
				}
			}
			//We break our loop if this cell is occupied. Can't move past it or beyond it.
			else
			{

				// The blocking occupied cell is itself painted and added, so the list includes the
				// first piece in each direction.
				GameBoard.GameboardCells[(int)currPos.x, z].CellMesh.GetComponent<MeshRenderer>().material.color = highlightColor;
				PossibleMoves.Add(GameBoard.GameboardCells[(int)currPos.x, z]);
				break;
		
			}
		}

		// Same rules as the first loop, walking towards z = 0.
		for (int z = (int)currPos.y; z > -1; z--)
		{
			
			if (z == 0)
			{
				if(GameBoard.GameboardCells[(int)currPos.x, z].WinningCell && PlayerNumber == 2)
                {
					break;
                }
				
					GameBoard.GameboardCells[(int)currPos.x, z].CellMesh.GetComponent<MeshRenderer>().material.color
						= highlightColor;
				
				PossibleMoves.Add(GameBoard.GameboardCells[(int)currPos.x, z]);
				break;
			}
			if (GameBoard.GameboardCells[(int)currPos.x, z - 1].IsThrone)
			{
				GameBoard.GameboardCells[(int)currPos.x, z].CellMesh.GetComponent<MeshRenderer>().material.color
					= highlightColor;
				PossibleMoves.Add(GameBoard.GameboardCells[(int)currPos.x, z]);
				break;
			}
			if (!GameBoard.GameboardCells[(int)currPos.x, z - 1].IsOccupied)
			{
				if (GameBoard.GameboardCells[(int)currPos.x, (int)currPos.y] != GameBoard.GameboardCells[(int)currPos.x, z])
				{


					GameBoard.GameboardCells[(int)currPos.x, z].CellMesh.GetComponent<MeshRenderer>().material.color
						= highlightColor;
					
					PossibleMoves.Add(GameBoard.GameboardCells[(int)currPos.x, z]);
				}
			}
			else
			{

				GameBoard.GameboardCells[(int)currPos.x, z].CellMesh.GetComponent<MeshRenderer>().material.color
					= highlightColor;
				
				PossibleMoves.Add(GameBoard.GameboardCells[(int)currPos.x, z]);
				break;
			}
		}

		// Same rules, walking towards x = 0.
		for (int x = (int)currPos.x; x > -1; x--)
		{
		
			if (x == 0)
			{
				if(GameBoard.GameboardCells[x, (int)currPos.y].WinningCell &&  PlayerNumber == 2)
                {
					break;
                }
				
						GameBoard.GameboardCells[x, (int)currPos.y].CellMesh.GetComponent<MeshRenderer>().material.color
							= highlightColor;
					
					PossibleMoves.Add(GameBoard.GameboardCells[x, (int)currPos.y]);
				break;
			}
			if (GameBoard.GameboardCells[x - 1, (int)currPos.y].IsThrone)
			{

				GameBoard.GameboardCells[x, (int)currPos.y].CellMesh.GetComponent<MeshRenderer>().material.color
					= highlightColor;
				PossibleMoves.Add(GameBoard.GameboardCells[x, (int)currPos.y]);
				break;
			}
			if (!GameBoard.GameboardCells[x - 1, (int)currPos.y].IsOccupied)
			{
				if (GameBoard.GameboardCells[(int)currPos.x, (int)currPos.y] != GameBoard.GameboardCells[x, (int)currPos.y])
				{


					GameBoard.GameboardCells[x, (int)currPos.y].CellMesh.GetComponent<MeshRenderer>().material.color
						= highlightColor;
					
					PossibleMoves.Add(GameBoard.GameboardCells[x, (int)currPos.y]);
				}
			}
			else
			{

				GameBoard.GameboardCells[x, (int)currPos.y].CellMesh.GetComponent<MeshRenderer>().material.color
					= highlightColor;
				
				PossibleMoves.Add(GameBoard.GameboardCells[x, (int)currPos.y]);
				break;
			}
		}

		// Same rules, walking towards the last x index.
		for (int x = (int)currPos.x; x < GameBoard.GameboardCells.GetLength(0); x++)
		{

			if (x == GameBoard.GameboardCells.GetLength(0) - 1)
			{
				if(GameBoard.GameboardCells[x, (int)currPos.y].WinningCell && PlayerNumber == 2)
                {
					break;
                }
			
					GameBoard.GameboardCells[x, (int)currPos.y].CellMesh.GetComponent<MeshRenderer>().material.color
						= highlightColor;
				
				PossibleMoves.Add(GameBoard.GameboardCells[x, (int)currPos.y]);
				break;
			}
			if (GameBoard.GameboardCells[x + 1, (int)currPos.y].IsThrone)
			{

				GameBoard.GameboardCells[x, (int)currPos.y].CellMesh.GetComponent<MeshRenderer>().material.color
					= highlightColor;
				PossibleMoves.Add(GameBoard.GameboardCells[x, (int)currPos.y]);
				break;
			}
			if (!GameBoard.GameboardCells[x + 1, (int)currPos.y].IsOccupied)
			{
				if (GameBoard.GameboardCells[(int)currPos.x, (int)currPos.y] != GameBoard.GameboardCells[x, (int)currPos.y])
				{


					GameBoard.GameboardCells[x, (int)currPos.y].CellMesh.GetComponent<MeshRenderer>().material.color
						= highlightColor;
					
					PossibleMoves.Add(GameBoard.GameboardCells[x, (int)currPos.y]);
				}
			}
			else
			{

				GameBoard.GameboardCells[x, (int)currPos.y].CellMesh.GetComponent<MeshRenderer>().material.color
					= highlightColor;
				
				PossibleMoves.Add(GameBoard.GameboardCells[x, (int)currPos.y]);
				break;
			}
		}

		foreach(Cell cells in PossibleMoves)
        {
			//This is just to stop the highlight from showing on other pieces
			//if there is a highlight just because the piece lies on their move path
			//This was done with add and remove from collection on the fly. 
			if (cells.WinningCell && PlayerNumber == 2)
            {
				PossibleMoves.Remove(cells);
            }
        }

		return PossibleMoves;
	}
}
