/*
 * Builds the 11 by 11 board when the scene starts and places the pieces on it. Start creates one
 * cell object for each grid position and attaches a Cell to it. It colours and marks the corner,
 * attacker, defender and king cells, spawns the matching piece and registers it with the
 * GameManager on the main camera. Piece positions come from the default arrays, or from the
 * APIManager's current game when the GameMode pref is 3. SetSurroundingCells runs last, because it
 * reads neighbouring entries of GameboardCells that must already be filled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Gameboard : MonoBehaviour {
	//gets the reference to our CellMesh prefab.
	public float CellSpacing;
	public GameObject CellMesh;
	/// <summary>
	/// Given to the four corner cells and to the king's starting cell.
	/// </summary>
	public Material KingCellMat;
	//Same reference to the gamePieces
	public GameObject King, Guard, Enemy;
	/// <summary>
	/// Start reassigns this to each new cell object, so after Start it refers to the last one
	/// created, cell (10,10).
	/// </summary>
	public GameObject CellCollider;

	//Our Cell class array to access our cells.
	public Cell[,] GameboardCells = new Cell[11, 11];

	//The Vector 2's representing our cells at the start of the game.
	Vector2[] kingCell = { new Vector2(5, 5) };

	/// <summary>
	/// The four corners of the 11 by 11 grid.
	/// </summary>
	Vector2[] winningCells = {	new Vector2(0,0),
								new Vector2(0,10),
								new Vector2(10,0),
								new Vector2(10,10)
							};



	/// <summary>
	/// The default 12 defender positions, replaced from the saved game in API mode.
	/// </summary>
	Vector2[] guardCells = {	new Vector2(5, 3),
								new Vector2(4, 4), new Vector2(5, 4), new Vector2(6, 4),
								new Vector2(3, 5), new Vector2(4, 5), new Vector2(6, 5), new Vector2(7, 5),
								new Vector2(4, 6), new Vector2(5, 6), new Vector2(6, 6),
								new Vector2(5, 7)
							};

	/// <summary>
	/// The default 24 attacker positions, six on each edge, replaced from the saved game in API
	/// mode.
	/// </summary>
	Vector2[] enemyCells = {	new Vector2(3, 0),
								new Vector2(4, 0),
								new Vector2(5, 0),
								new Vector2(6, 0),
								new Vector2(7, 0),
								new Vector2(5, 1),
								new Vector2(0, 3),
								new Vector2(0, 4),
								new Vector2(0, 5),
								new Vector2(0, 6),
								new Vector2(0, 7),
								new Vector2(1, 5),

								new Vector2(10, 3),
								new Vector2(10, 4),
								new Vector2(10, 5),
								new Vector2(10, 6),
								new Vector2(10, 7),
								new Vector2(9, 5),

								new Vector2(3, 10),
								new Vector2(4, 10),
								new Vector2(5, 10),
								new Vector2(6, 10),
								new Vector2(7, 10),
								new Vector2(5, 9)


							};

	void Start () {
        //If we are playing as an api
		if(PlayerPrefs.GetInt("GameMode") == 3)
        {
            GameObject.FindWithTag("APIManager").transform.parent = GameObject.Find("Canvas").transform;
            GameObject.FindWithTag("APIManager").transform.GetChild(0).gameObject.SetActive(false);
			// CurrentGame is set by RunningGame.StartGame before this scene loads. Its serialized
			// layouts override the default arrays, and kingCell must hold at least one entry
			// because only kingCell[0] is read below.
			RunningGame currentGame = GameObject.FindWithTag("APIManager").GetComponent<APIManager>().CurrentGame;
			guardCells = APIManager.DeserializeData(currentGame.defenderCells);
			enemyCells = APIManager.DeserializeData(currentGame.attackerCells);
			kingCell =  APIManager.DeserializeData(currentGame.kingCell);
        }

        //Double FOR loop to initiate the cells on Start.
        for (int x = 0; x < GameboardCells.GetLength(0); x++) {
			for (int z = 0; z < GameboardCells.GetLength(1); z++)
            {
				// Grid x maps to world +x and grid z to world -z. With CellSpacing 2, cell (3,4)
				// sits at (6, -1.3, -8).
				CellCollider = Instantiate(CellMesh, new Vector3(x * CellSpacing, -1.3f, -z * CellSpacing), Quaternion.Euler(0,0,0),transform);
				GameboardCells[x, z] = CellCollider.AddComponent<Cell>();
				GameboardCells[x, z].CellMesh = CellCollider;
				GameboardCells[x, z].Position = new Vector3(x * CellSpacing, -1.3f, -z * CellSpacing);
				GameboardCells[x, z].CellID = new Vector2(x, z);
				CellCollider.name = "Cell" + x + z;

				// The names match grid cells (2,1), (1,2), (8,9), (9,8), (1,8), (2,9), (8,1) and
				// (9,2). Each is two steps from a corner along one axis and one step along the
				// other.
				if(CellCollider.name =="Cell21" ||
					CellCollider.name == "Cell12" ||
					CellCollider.name == "Cell89" ||
					CellCollider.name == "Cell98" ||
					CellCollider.name =="Cell18" ||
					CellCollider.name == "Cell29" ||
					CellCollider.name == "Cell81" ||
					CellCollider.name == "Cell92" )
                {
					GameboardCells[x, z].moveRating = 100;
                }
				//We then check for the winning cells, all enemy cells, and all guard cells and save the objects if they are the same int value as in
				//our Vector2 arrays. 
					for (int i = 0; i < winningCells.GetLength(0); i++)
					{ 
						// The grid indices are whole numbers stored as floats, so the exact
						// Vector2 comparison matches.
						if(new Vector2(x, z) == winningCells[i])
						{
							GameboardCells[x, z].WinningCell = true;
							GameboardCells[x, z].CellMesh.GetComponent<Renderer>().material = KingCellMat;
							CellCollider.GetComponent<MeshRenderer>().material.color = Camera.main.gameObject.GetComponent<GameManager>().KingColor;
						}
					}
					for (int i = 0; i < enemyCells.GetLength(0); i++)
					{
						if (new Vector2(x, z) == enemyCells[i])
						{
							CellCollider.GetComponent<MeshRenderer>().material.color = Camera.main.gameObject.GetComponent<GameManager>().Player2Color;
							GameboardCells[x, z].IsOccupied = true;
							// Each later check overrides the earlier ones, in the order x 9 or 10,
							// z 9 or 10, z 0 or 1, then x 0 or 1. So (10,3) gets 270, (5,9) gets
							// 0, (5,1) gets 180 and (1,5) gets 90.
							Quaternion rot = Quaternion.Euler(0, 0, 0);
							if (x == 10 || x == 9)
							{
								rot = Quaternion.Euler(0, 270f, 0);
							}
							if (z == 10 || z == 9)
							{
								rot = Quaternion.Euler(0, 0f, 0);
							}
							if (z == 0 || z == 1)
							{
								rot = Quaternion.Euler(0, 180f, 0);
							}
							if (x == 0 || x == 1)
							{
								rot = Quaternion.Euler(0, 90f, 0);
							}

							GameboardCells[x, z].occupiedPiece = Instantiate(Enemy, GameboardCells[x, z].Position,
							rot, transform);

                            // The piece and its cell refer to each other, so moves and captures
                            // can go from either one to the other.
                            GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>().CurrentCell = GameboardCells[x, z];
							GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>().PlayerNumber = 2;

							// Attackers are player 2 and go to the AIPieces list, while defenders
							// and the king are player 1.
							Camera.main.gameObject.GetComponent<GameManager>().AIPieces.Add(GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>());

						}
					}
					
					for (int i = 0; i < guardCells.GetLength(0); i++)
					{
						if (new Vector2(x, z) == guardCells[i])
						{
							CellCollider.GetComponent<MeshRenderer>().material.color = Camera.main.gameObject.GetComponent<GameManager>().Player1Color;
							GameboardCells[x, z].IsOccupied = true;
							GameboardCells[x, z].occupiedPiece = Instantiate(Guard, GameboardCells[x, z].Position,
							Quaternion.Euler(0, 180f, 0), transform);

							GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>().CurrentCell = GameboardCells[x, z];
							GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>().PlayerNumber = 1;

							Camera.main.gameObject.GetComponent<GameManager>().PlayerPieces.Add(GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>());

						}
					}

					// Only the first king entry is placed. Its cell also becomes the throne, so in
					// API mode the throne lies wherever that layout puts the king.
					if (new Vector2(x, z) == kingCell[0])
					{
						CellCollider.GetComponent<MeshRenderer>().material.color = Camera.main.gameObject.GetComponent<GameManager>().KingColor;
						GameboardCells[x, z].CellMesh.GetComponent<Renderer>().material = KingCellMat;
						GameboardCells[x, z].IsOccupied = true;
						Vector3 kingPosition = GameboardCells[x, z].Position;
						// The king model is raised 4.45 units above its cell's position.
						kingPosition.y += 4.45f;
						GameboardCells[x, z].occupiedPiece = Instantiate(King, kingPosition,
						Quaternion.Euler(0, 180f, 0), transform);

						GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>().CurrentCell = GameboardCells[x, z];
						GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>().PlayerNumber = 1;
						GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>().IsKing = true;
						GameboardCells[x, z].IsThrone = true;

						Camera.main.gameObject.GetComponent<GameManager>().King = GameboardCells[x, z].occupiedPiece.GetComponent<Gamepiece>();

					}
				}
		}
		// This must follow the loops, since it reads every cell in the array.
		SetSurroundingCells();
	}

		/// <summary>
		/// Links each cell to its left, right, lower-z and higher-z neighbours. The edge checks use
		/// 0 and 10, which match the 11 by 11 array. A corner such as (0,0) gets 2 neighbours,
		/// (1,0) and (0,1), an edge cell gets 3 and an inner cell gets 4.
		/// </summary>
		void SetSurroundingCells()
		{
			//Double FOR loop to set the up to 4 surrounding cells of each cell in the game's Cellarray.
			for (int x = 0; x < GameboardCells.GetLength(0); x++)
			{
				for (int z = 0; z < GameboardCells.GetLength(1); z++)
				{
					// A new list replaces any earlier one, so calling this again doesn't add
					// duplicates.
					GameboardCells[x, z].SurroundingCells = new List<Cell>();
					//We check for if the cell is at our gameboards edge
					if(x != 0)
						GameboardCells[x, z].SurroundingCells.Add(GameboardCells[x - 1, z]);
					if(x != 10)
						GameboardCells[x, z].SurroundingCells.Add(GameboardCells[x + 1, z]);
					if(z != 0)
						GameboardCells[x, z].SurroundingCells.Add(GameboardCells[x, z - 1]);
					if (z != 10)
						GameboardCells[x, z].SurroundingCells.Add(GameboardCells[x, z + 1]);
				}
			}
		}
}
