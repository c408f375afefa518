/*
 * Runs one board game scene: it reads the chosen mode from PlayerPrefs, turns mouse clicks into
 * piece selection and moves, animates each move, resolves captures and wins, and then passes the
 * turn to the other side. Every move goes through MoveGamepiece, whether it comes from a click in
 * Update, from AIMove, or from an opponent's turn received over GameSparks in TurnTakenHandler.
 * TurnPlayerNumber, PlayerNumber and moveRunning are the shared state that decides which clicks
 * count. Each finished move ends in SetPlayerTurn, which restarts the turn timer and, against the
 * AI, starts the next AI move. In online mode a finished local move is logged to the challenge as
 * a takeTurn event, and TurnTakenHandler parses the same movedFrom and movedTo strings back into
 * cells.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;
using Cinemachine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Counts calls to SetPlayerTurn, so it counts moves by both sides and not rounds. Start's
    /// first call makes it 1, which AIMove uses to choose its opening.
    /// </summary>
    public int TurnNumber;
    /// <summary>
    /// Side on turn: 1 is the defender and 2 the attacker, as the text in Win and the comment in
    /// Start show.
    /// </summary>
    public int TurnPlayerNumber;
    /// <summary>
    /// Side the local user controls in online and AI play. It stays 0 in hot-seat mode, where
    /// Update never reads it.
    /// </summary>
    int PlayerNumber;
    /// <summary>
    /// Piece chosen last by a click or by AIMove. SetPlayerTurn deselects it, and a click on a cell
    /// moves it only when that cell is in its PossibleMoves.
    /// </summary>
    private Gamepiece currentlySelectedPiece;
    [SerializeField]
    public TextMesh TextStats;
    public Color Player2Color;
    public Color Player1Color;
    public Color KingColor;
    /// <summary>
    /// Set by Start in mode 1. While it is true, SetPlayerTurn calls AIMove each time the turn
    /// passes to player 2.
    /// </summary>
    public bool UseAI;
    /// <summary>
    /// Four quadrant cameras chosen by ActionCamera from the piece's cell: this one covers x and y
    /// both at most 5, E covers x above 5 with y at most 5, W covers x at most 5 with y above 5,
    /// and S covers both above 5.
    /// </summary>
    public CinemachineVirtualCamera TopDownCamera;
    public CinemachineVirtualCamera TopDownCameraE;
    public CinemachineVirtualCamera TopDownCameraS;
    public CinemachineVirtualCamera TopDownCameraW;
    public CinemachineVirtualCamera Overview;
    public Text PlayerName;
    public string Player1Name;
    public string Player2Name;
    public GameObject WinUI;
    public Text WinText;
    /// <summary>
    /// Taken from the APIManager in Start for mode 3. Its challengeID addresses every takeTurn
    /// event and every refresh request.
    /// </summary>
    public RunningGame CurrentGame;
    public GameObject waitingScreen;
    public AudioClip footstep1;
    public AudioClip footstep2;
    public AudioClip attack1;
    public AudioClip attack2;
    public Text turnCounter;
    /// <summary>
    /// Set by the king's first move only, so the jump next to the centre happens once per scene.
    /// </summary>
    bool KingHasMoved;
    /// <summary>
    /// Overwritten by MoveGamepiece at every move: 2 for a run, 0.5 for a walk.
    /// </summary>
    public float speed = 8f;
    public bool WaitingForOpponentMove;
    public GameObject TurnUI;
    /// <summary>
    /// Pieces the AI can move. ClosestPieceTo picks from this list, and MoveGamepiece removes a
    /// captured player 2 piece from it.
    /// </summary>
    public List<Gamepiece> AIPieces;
    public List<Gamepiece> PlayerPieces;

    public Gamepiece King;
    /// <summary>
    /// Defender piece moved last, which AIMove chases. It stays null until a defender move has run.
    /// </summary>
    Gamepiece lastDefenderMoved;
    /// <summary>
    /// Lerp timing for the move in progress. MoveGamepiece sets both fields before each walk.
    /// </summary>
    float startTime;
    float journeyLength;
    /// <summary>
    /// Handle of the running TurnTime coroutine, kept so that SetPlayerTurn can stop it.
    /// </summary>
    Coroutine turnTimer;
    /// <summary>
    /// True from the start of MoveGamepiece until just before it passes the turn. Update ignores
    /// clicks while it is set.
    /// </summary>
    bool moveRunning;

    /// <summary>
    /// In online mode the listener is registered in Awake, so opponent turns are received as soon
    /// as the scene exists, and removed when the scene is left.
    /// </summary>
    void Awake()
    {
        if (PlayerPrefs.GetInt("GameMode") == 3)
        {
            GameSparks.Api.Messages.ChallengeTurnTakenMessage.Listener += TurnTakenHandler;
        }
    }
    void OnDestroy()
    {
        // Listener is reached through the type, so leaving this handler attached would keep
        // calling into a destroyed component. Removing a delegate that was never added leaves the
        // event unchanged.
        GameSparks.Api.Messages.ChallengeTurnTakenMessage.Listener -= TurnTakenHandler;
    }
    /// <summary>
    /// Applies one opponent turn, whether the listener pushed it or WaitForOpponent fetched it. A
    /// turn tagged with another side's number is replayed on this board through MoveGamepiece after
    /// checks. A turn tagged with the local side's number only shows the waiting screen.
    /// </summary>
    void TurnTakenHandler(GameSparks.Api.Messages.ChallengeTurnTakenMessage _message)
    {
        if (_message.Challenge.ScriptData.GetInt("playerNumber") != PlayerNumber ||
        _message.Challenge.ScriptData.GetInt("playerNumber") == null)
        {
            waitingScreen.SetActive(false);
            string movedFrom = _message.Challenge.ScriptData.GetString("movedFrom");
            string movedTo = _message.Challenge.ScriptData.GetString("movedTo");
            Cell _fromCell = FindCellFromCoordinates(movedFrom);
            Cell _cell = FindCellFromCoordinates(movedTo);
            // Rejects data that does not fit the board. A turn that was already applied fails
            // here: after a move from 5,1 to 2,1, the source cell is empty and the target is
            // occupied.
            if (_fromCell == null || _cell == null || _fromCell == _cell || _fromCell.occupiedPiece == null || _cell.IsOccupied)
            {
                Debug.Log("ignored turn data: " + movedFrom + " to " + movedTo);
                return;
            }
            Gamepiece _piece = _fromCell.occupiedPiece.GetComponent<Gamepiece>();
            // In hot-seat play PlayerNumber is 0, so only the null test applies. Otherwise the
            // local side's own pieces are never moved from received data.
            if (_piece == null || (PlayerNumber != 0 && _piece.PlayerNumber == PlayerNumber))
            {
                Debug.Log("ignored turn data: " + movedFrom + " to " + movedTo);
                return;
            }
            Debug.Log("cellfromname: " + _fromCell.gameObject.name + " celltoname: " + _cell.gameObject.name);
            // This runs as a local move would, including the hand-over at its end. While
            // TurnPlayerNumber is the opponent's, as Start sets it when the user is off turn, the
            // end of the move sends no takeTurn event back.
            StartCoroutine(MoveGamepiece(_piece, _cell));
        }
        else
        {
            waitingScreen.SetActive(true);
        }
        // These logs run on both branches, including for turns that were ignored above.
        Debug.Log(_message.Challenge.ScriptData.GetString("movedFrom") + " moved from here");
        Debug.Log(_message.Challenge.ScriptData.GetString("movedTo") + " moved to here");
        Debug.Log(_message.Challenge.ScriptData.GetInt("playerNumber") + " player number");
    }

    /// <summary>
    /// Turns an "x,y" string, in the form MoveGamepiece sends, into the scene object named "Cell"
    /// followed by x and then y. For example, "2,1" finds "Cell21". Returns null for empty,
    /// malformed or negative input, and when no object has that name.
    /// </summary>
    private Cell FindCellFromCoordinates(string coordinates)
    {
        if (string.IsNullOrEmpty(coordinates))
        {
            return null;
        }
        string[] parts = coordinates.Split(',');
        int x;
        int y;
        if (parts.Length != 2 || !int.TryParse(parts[0], out x) || !int.TryParse(parts[1], out y) || x < 0 || y < 0)
        {
            return null;
        }
        GameObject cellObject = GameObject.Find("Cell" + x + y);
        return cellObject != null ? cellObject.GetComponent<Cell>() : null;
    }

    /// <summary>
    /// Counts the on-screen turn clock up once per second from 1 to 120, then ends. Reaching 120
    /// triggers nothing else here.
    /// </summary>
    IEnumerator TurnTime()
    {
        int timer = 0;

        while (timer < 120)
        {
            timer++;
            turnCounter.text = timer.ToString();
            yield return new WaitForSeconds(1);
        }
    }
    /// <summary>
    /// GameMode 1 plays against the AI, 2 is local hot-seat, and 3 is online. In every mode
    /// player 2 (the attacker) moves first. An online player who is not on turn takes its side and
    /// waits for the opponent's move.
    /// </summary>
    void Start()
    {
        if (PlayerPrefs.GetInt("GameMode") == 1)
        {
            // The AI plays the attackers and opens; the local player defends.
            UseAI = true;
            PlayerNumber = 1;
            // This first SetPlayerTurn makes TurnNumber 1 and, because UseAI is already true,
            // starts the AI's opening move at once.
            SetPlayerTurn(2, "AI");
        }
        else if (PlayerPrefs.GetInt("GameMode") == 2)
        {
            UseAI = false;
            // PlayerNumber stays 0, so hot-seat clicks are checked against TurnPlayerNumber alone.
            SetPlayerTurn(2, "Defender");
        }
        else if (PlayerPrefs.GetInt("GameMode") == 3)
        {
            CurrentGame = GameObject.FindWithTag("APIManager").GetComponent<APIManager>().CurrentGame;
            // turnstatus holds the user ID of whoever is on turn. When that is this user, their
            // role decides which side moves now.
            if (CurrentGame.turnstatus == UserManager.instance.UserID)
            {
                if (CurrentGame.AttackerID == UserManager.instance.UserID)
                {
                    SetPlayerTurn(2, UserManager.instance.UserName);
                    // SetPlayerTurn never reads PlayerNumber, so setting it after the call has the
                    // same effect as setting it before.
                    PlayerNumber = 2;
                }
                else if (CurrentGame.DefenderID == UserManager.instance.UserID)
                {
                    SetPlayerTurn(1, UserManager.instance.UserName);
                    PlayerNumber = 1;
                }
            }
            else
            {
                // Off turn, the user's side comes from their role and the turn goes to the other
                // side: 3 - 2 = 1 for an attacker and 3 - 1 = 2 for a defender. Any user who is
                // not the attacker is treated as the defender here.
                PlayerNumber = (CurrentGame.AttackerID == UserManager.instance.UserID) ? 2 : 1;
                SetPlayerTurn(3 - PlayerNumber, UserManager.instance.UserName);
            }
        }
    }
    void SetPlayerTurn(int playerNumber, string playerName)
    {
        TurnPlayerNumber = playerNumber;
        PlayerName.text = (playerNumber == 1) ? Player1Name + " Turn" : Player2Name + " Turn";
        TurnUI.GetComponent<Animator>().Play("TurnStart", 0);
        if (currentlySelectedPiece != null)
        {
            currentlySelectedPiece.Deselect();
        }
        // Rises on every hand-over, so in AI play the AI moves on the odd turn numbers 1, 3, 5 and
        // so on.
        TurnNumber++;
        TextStats.text = "Player: " + TurnPlayerNumber + "\nTurn Number: " + TurnNumber;
        // Each turn gets its own timer; the one for the turn before stops.
        if (turnTimer != null)
        {
            StopCoroutine(turnTimer);
        }
        turnTimer = StartCoroutine(TurnTime());
        // Toggling Overview off and on makes it the most recently enabled virtual camera, the same
        // toggle ActionCamera uses to bring a quadrant camera forward during a move.
        Overview.gameObject.SetActive(false);
        Overview.gameObject.SetActive(true);
        // AIMove runs inside this call and starts a MoveGamepiece coroutine, and the end of that
        // coroutine calls SetPlayerTurn(1). The AI and the player alternate through this pair.
        if (UseAI && playerNumber == 2)
        {
            AIMove();
        }
    }

    /// <summary>
    /// Plays footstep1 once every stepTimer seconds of level time, checking every 0.05 s, until the
    /// caller stops it. It never ends by itself, so each StartCoroutine of it in MoveGamepiece is
    /// paired with a StopCoroutine.
    /// </summary>
    public IEnumerator StepSounds(float stepTimer)
    {
        while (true)
        {

            float timeToStep = Time.timeSinceLevelLoad + stepTimer;
            while (Time.timeSinceLevelLoad < timeToStep)
            {
                yield return new WaitForSeconds(0.05f);
            }
            GetComponent<AudioSource>().PlayOneShot(footstep1, 1f);
            yield return null;
        }
    }

    /// <summary>
    /// Carries out one move from start to finish. It aims a quadrant camera, colours the target
    /// cell, turns the piece to face the target, updates cell occupancy, walks the piece, resolves
    /// captures and wins, reports the move online when it belongs to the local side, and passes the
    /// turn.
    /// </summary>
    public IEnumerator MoveGamepiece(Gamepiece gamepiece, Cell cell)
    {
        // No click starts another move until this one hands the turn over.
        moveRunning = true;
        // LastCell is read at the end to build the movedFrom string sent online.
        gamepiece.LastCell = gamepiece.CurrentCell;
        if (TurnPlayerNumber == 1)
        {
            // Kept so that AIMove can aim its reply at the defender's latest piece.
            lastDefenderMoved = gamepiece;
        }
        ActionCamera(gamepiece);
        yield return new WaitForSeconds(2f);

        if (gamepiece.PlayerNumber == 2)
        {
            cell.gameObject.GetComponent<MeshRenderer>().material.color = Player2Color;
        }
        else if (gamepiece.PlayerNumber == 1)
        {
            cell.gameObject.GetComponent<MeshRenderer>().material.color = Player1Color;
        }
        // Faces the piece along its direction of travel: decreasing x gives 270 degrees,
        // increasing x gives 90, decreasing y gives 0 and increasing y gives 180. x is tested
        // first, so y decides only when x is unchanged.
        if (gamepiece.CurrentCell.CellID.x > cell.CellID.x)
        {
            gamepiece.transform.rotation = Quaternion.Euler(0, 270, 0);
        }
        else if (gamepiece.CurrentCell.CellID.x < cell.CellID.x)
        {
            gamepiece.transform.rotation = Quaternion.Euler(0, 90, 0);
        }
        else if (gamepiece.CurrentCell.CellID.y > cell.CellID.y)
        {
            gamepiece.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        else if (gamepiece.CurrentCell.CellID.y < cell.CellID.y)
        {
            gamepiece.transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        // Occupancy moves to the target before the walk starts. The capture test after the walk
        // reads CurrentCell, so CurrentCell must already be the target by then.
        gamepiece.CurrentCell.occupiedPiece = null;
        gamepiece.CurrentCell.IsOccupied = false;
        gamepiece.CurrentCell = cell;//i need this to be a specific instance of cell, not just any cell with matching ID.
        cell.IsOccupied = true;
        cell.occupiedPiece = gamepiece.gameObject;

        // Any non-zero start value makes the walk loops run at least once. Each loop stops when a
        // step moves the piece by nothing or when the piece comes within 0.5 units of its goal.
        Vector3 distanceMoved = Vector3.one;

        // Set one frame back, so that the first step of a walk already moves the piece; a step
        // that moves nothing ends the walk.
        startTime = Time.time - Time.deltaTime;
        // Measured to the final cell, even on the king's first move, whose first leg ends at a
        // different cell.
        journeyLength = Vector3.Distance(gamepiece.transform.position, cell.Position);
        Debug.Log(journeyLength);
        string AnimationName;
        float stepTimer = 0;
        // For example, a 20-unit journey runs with a footstep every 0.25 s, and a 12-unit journey
        // walks with a footstep every 0.45 s.
        if (journeyLength > 16)
        {
            AnimationName = "run-02";
            gamepiece.Animate(AnimationName);
            speed = 2;
            stepTimer = 0.25f;
        }
        else
        {
            AnimationName = "walk-01";
            gamepiece.Animate(AnimationName);
            speed = 0.5f;
            stepTimer = 0.45f;
        }

        // Only the king's very first move takes this path. The king first jumps onto the cell next
        // to the centre on the side of its target, then walks from there. The y tests come last
        // and win when both coordinates differ from 5, so a target at (3, 8) jumps to (5, 6).
        if (gamepiece.IsKing && !KingHasMoved)
        {
            KingHasMoved = true;
            gamepiece.Animate("jump-01");
            Vector2 CellToJumpOn = Vector2.zero;
            if (cell.CellID.x < 5)
            {
                CellToJumpOn = new Vector2(4, 5);
            }
            if (cell.CellID.x > 5)
            {
                CellToJumpOn = new Vector2(6, 5);
            }
            if (cell.CellID.y > 5)
            {
                CellToJumpOn = new Vector2(5, 6);
            }
            if (cell.CellID.y < 5)
            {
                CellToJumpOn = new Vector2(5, 4);
            }
            // Looked up by object name, so (4, 5) gives "Cell45". The Vector2 parts hold whole
            // numbers, so each prints without a decimal part.
            Cell actualCellToJumpOn = GameObject.Find("Cell" + CellToJumpOn.x.ToString() + CellToJumpOn.y.ToString()).GetComponent<Cell>();
            Coroutine footsteps = StartCoroutine(StepSounds(stepTimer));
            while (distanceMoved != Vector3.zero)
            {
                Vector3 lastPos = gamepiece.transform.position;
                // The jump leg uses a fixed rate of 4 instead of speed, divided by the full
                // journeyLength.
                float distCovered = (Time.time - startTime) * 4;
                float fracJourney = distCovered / journeyLength;
                gamepiece.transform.position = Vector3.Lerp(gamepiece.transform.position, actualCellToJumpOn.Position, fracJourney);
                distanceMoved = lastPos - gamepiece.transform.position;
                // Being within 0.5 units counts as arrival. The piece is left where the last step
                // put it and is not snapped onto the cell.
                if (Vector3.Distance(gamepiece.transform.position, actualCellToJumpOn.Position) < 0.5f)
                {
                    gamepiece.Animate("idle-01");
                    break;
                }
                // A 0.007 s wait is shorter than most frames, so this loop advances about once per
                // frame.
                yield return new WaitForSeconds(0.007f);
            }
            StopCoroutine(footsteps);

            yield return new WaitForSeconds(0.5f);
            gamepiece.Animate(AnimationName);
            footsteps = StartCoroutine(StepSounds(stepTimer));
            // startTime is not reset after the jump, so the fraction for this leg already includes
            // the time spent jumping and pausing.
            while (distanceMoved != Vector3.zero)
            {
                Vector3 lastPos = gamepiece.transform.position;
                float distCovered = (Time.time - startTime) * speed;
                float fracJourney = distCovered / journeyLength;
                gamepiece.transform.position = Vector3.Lerp(gamepiece.transform.position, cell.Position, fracJourney);
                distanceMoved = lastPos - gamepiece.transform.position;
                if (Vector3.Distance(gamepiece.transform.position, cell.Position) < 0.5f)
                {
                    break;
                }
                yield return new WaitForSeconds(0.007f);
            }
            StopCoroutine(footsteps);
            gamepiece.Animate("idle-01");
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            gamepiece.Animate(AnimationName);
            Coroutine footsteps = StartCoroutine(StepSounds(stepTimer));
            while (distanceMoved != Vector3.zero)
            {
                Vector3 lastPos = gamepiece.transform.position;
                // Lerp starts from the current position at each step, so the piece covers a share
                // of the remaining gap and slows near the end. For example, walking 10 units at
                // speed 0.5, one second in gives a fraction of 0.5 / 10 = 0.05 of the remaining
                // distance.
                float distCovered = (Time.time - startTime) * speed;
                float fracJourney = distCovered / journeyLength;
                gamepiece.transform.position = Vector3.Lerp(gamepiece.transform.position, cell.Position, fracJourney);
                distanceMoved = lastPos - gamepiece.transform.position;
                if (Vector3.Distance(gamepiece.transform.position, cell.Position) < 0.5f)
                {
                    break;
                }
                yield return new WaitForSeconds(0.007f);
            }
            StopCoroutine(footsteps);
            gamepiece.Animate("idle-01");
            yield return new WaitForSeconds(1.5f);
        }

        // Win sets timeScale to 0. This coroutine still goes on to the capture test, and any later
        // WaitForSeconds, which runs on scaled time, then does not complete.
        if (gamepiece.IsKing && cell.WinningCell)
        {
            Win(TurnPlayerNumber);
        }

        // Pieces that took part in a capture. They are set back to idle after the turn has passed.
        List<Gamepiece> attackers = new List<Gamepiece>();

        // Each enemy next to the mover is tested. CheckForCapture returns the pieces around that
        // enemy when it is captured, and null when it survives.
        foreach (Gamepiece enemy in gamepiece.SurroundingEnemies(gamepiece))
        {
            if (CheckForCapture(enemy) != null)
            {
                ActionCamera(enemy);
                yield return new WaitForSeconds(2.2f);
                foreach (Gamepiece piece in CheckForCapture(enemy))
                {
                    piece.transform.LookAt(enemy.transform);
                    // Random.Range with int arguments excludes its upper bound, so this picks
                    // attack-01 to attack-07, and the death clip below picks death-01 to death-03.
                    piece.Animate("attack-0" + Random.Range(1, 8));
                    GetComponent<AudioSource>().PlayOneShot(attack1);
                    attackers.Add(piece);
                }
                Debug.Log("Captured " + enemy.CurrentCell.CellID);
                enemy.CurrentCell.IsOccupied = false;
                enemy.Animate("death-0" + Random.Range(1, 4));
                yield return new WaitForSeconds(1.5f);
                // Only losses on the attacker side are removed from AIPieces. Captured defenders
                // are only destroyed.
                if (enemy.PlayerNumber == 2)
                {
                    AIPieces.Remove(enemy);
                    Debug.Log("-----------Remove Enemy-----------");
                }
                // Capturing the king gives the win to the side on turn.
                if (enemy.IsKing)
                {
                    Win(TurnPlayerNumber);
                }
                Destroy(enemy.gameObject);
                yield return new WaitForSeconds(2);
            }

        }

        // Cleared before SetPlayerTurn because, in AI play, SetPlayerTurn starts the AI's next
        // MoveGamepiece, which sets it again.
        moveRunning = false;
        // The turn passes to the other side. Online, only the client whose side just moved reports
        // the move, with both cells as "x,y" strings and the side number that TurnTakenHandler
        // compares with its own. For example, a move from (5, 1) to (2, 1) sends "5,1" and "2,1".
        // The response is only logged, and the turn passes locally without waiting for it.
        if (TurnPlayerNumber == 1)
        {
            if (PlayerNumber == TurnPlayerNumber && PlayerPrefs.GetInt("GameMode") == 3)
            {
                new LogChallengeEventRequest().SetChallengeInstanceId(CurrentGame.challengeID).SetEventKey("takeTurn")
                    .SetEventAttribute("movedFrom", gamepiece.LastCell.CellID.x + "," + gamepiece.LastCell.CellID.y)
                    .SetEventAttribute("movedTo", cell.CellID.x + "," + cell.CellID.y)
                    .SetEventAttribute("playerNumber", TurnPlayerNumber)
                    .Send((response) =>
                    {
                        if (!response.HasErrors)
                        {
                            Debug.Log("sent turn data");
                            Debug.Log(gamepiece.LastCell.CellID.x + "," + gamepiece.LastCell.CellID.y + " this shit");
                        }
                    });
            }
            SetPlayerTurn(2, "TEST");
        }
        else
        {
            if (PlayerNumber == TurnPlayerNumber && PlayerPrefs.GetInt("GameMode") == 3)
            {
                new LogChallengeEventRequest().SetChallengeInstanceId(CurrentGame.challengeID).SetEventKey("takeTurn")
                .SetEventAttribute("movedFrom", gamepiece.LastCell.CellID.x + "," + gamepiece.LastCell.CellID.y)
                .SetEventAttribute("movedTo", cell.CellID.x + "," + cell.CellID.y)
                .SetEventAttribute("playerNumber", TurnPlayerNumber)
                    .Send((response) =>
                    {
                        if (!response.HasErrors)
                        {
                            Debug.Log("sent turn data");
                        }
                    });
            }
            SetPlayerTurn(1, "TEST");

        }
        // Idle is restored after SetPlayerTurn, which in AI play may already have started the next
        // move.
        foreach (Gamepiece piece in attackers)
        {
            piece.Animate("idle-01");
        }
        gamepiece.Animate("idle-01");
    }

    /// <summary>
    /// Decides whether gamepiece, an enemy next to the piece that just moved, is captured. It
    /// returns the enemies next to it when captured and null otherwise. Directions come from CellID
    /// differences: "above" is a y one lower and "below" is a y one higher. For an ordinary piece,
    /// a winning cell on one side counts as a hostile piece.
    /// </summary>
    public List<Gamepiece> CheckForCapture(Gamepiece gamepiece)
    {
        bool hasEnemyAbove = false;
        bool hasEnemyBelow = false;
        bool hasEnemyOnRight = false;
        bool hasEnemyOnLeft = false;
        bool hasWinningUp = false;
        bool hasWinningDown = false;
        bool hasWinningLeft = false;
        bool hasWinningRight = false;
        List<Gamepiece> enemyGamepieces = new List<Gamepiece>();

        // Each test compares one coordinate only. For example, a winning cell whose y is one less
        // than the piece's sets hasWinningUp.
        foreach (Cell cell in gamepiece.CurrentCell.SurroundingCells)
        {
            if (cell.WinningCell && (cell.CellID.y - gamepiece.CurrentCell.CellID.y + 1) == 0)
            {
                hasWinningUp = true;
            }
            if (cell.WinningCell && (cell.CellID.y - gamepiece.CurrentCell.CellID.y - 1) == 0)
            {
                hasWinningDown = true;
            }
            if (cell.WinningCell && ((cell.CellID.x - gamepiece.CurrentCell.CellID.x + 1) == 0))
            {
                hasWinningLeft = true;
            }
            if (cell.WinningCell && ((cell.CellID.x - gamepiece.CurrentCell.CellID.x - 1) == 0))
            {
                hasWinningRight = true;
            }
        }

        // The list collects every adjacent enemy, not only the pair that forms the trap. With
        // enemies above, below and to the left, all three are returned and all three play an
        // attack.
        foreach (Gamepiece enemy in gamepiece.SurroundingEnemies(gamepiece))
        {
            if ((enemy.CurrentCell.CellID.y - gamepiece.CurrentCell.CellID.y + 1) == 0)
            {
                hasEnemyAbove = true;
                enemyGamepieces.Add(enemy);
            }
            if (enemy.CurrentCell.CellID.y - gamepiece.CurrentCell.CellID.y - 1 == 0)
            {
                hasEnemyBelow = true;
                enemyGamepieces.Add(enemy);
            }
            // "Left" means an x value one lower, as for the winning cells above.
            if (enemy.CurrentCell.CellID.x - gamepiece.CurrentCell.CellID.x + 1 == 0)
            {
                hasEnemyOnLeft = true;
                enemyGamepieces.Add(enemy);
            }
            if (enemy.CurrentCell.CellID.x - gamepiece.CurrentCell.CellID.x - 1 == 0)
            {
                hasEnemyOnRight = true;
                enemyGamepieces.Add(enemy);
            }
        }

        if (!gamepiece.IsKing)
        {
            // A piece is captured when it is enclosed on opposite sides of one axis, either by two
            // enemies or by an enemy and a winning cell. For example, enemies at (4, 3) and (4, 5)
            // capture a piece at (4, 4).
            if ((hasEnemyAbove && hasEnemyBelow) || (hasEnemyAbove && hasWinningDown) || (hasWinningUp && hasEnemyBelow))
            {
                return enemyGamepieces;
            }
            else if ((hasEnemyOnRight && hasEnemyOnLeft) || (hasEnemyOnRight && hasWinningLeft) || (hasWinningRight && hasEnemyOnLeft))
            {
                return enemyGamepieces;
            }
            else
            {
                return null;
            }
        }
        else
        {
            // The king needs enemies on all four sides, or on three sides while any neighbouring
            // cell is the throne.
            if (gamepiece.SurroundingEnemies(gamepiece).Count == 3)
            {
                bool hasThrone = false;
                foreach (Cell cell in gamepiece.CurrentCell.SurroundingCells)
                {
                    if (cell.IsThrone)
                    {
                        hasThrone = true;
                        break;
                    }
                }
                if (hasThrone)
                {
                    Debug.Log("3 Enemies around king and 1 throne");
                    return enemyGamepieces;
                }
                else
                {
                    return null;
                }
            }
            else if (gamepiece.SurroundingEnemies(gamepiece).Count == 4)
            {
                Debug.Log("King captured");
                return enemyGamepieces;
            }
            else
            {
                return null;
            }
        }

    }

    void Update()
    {
        // GameMode 2 is local two-player: either side clicks on their own turn. GameMode 3 and
        // play against the AI only accept clicks when the local player number matches the turn.
        // No mode takes clicks while a move runs.
        if (PlayerPrefs.GetInt("GameMode") == 2)
        {
            if (Input.GetMouseButtonDown(0) && !moveRunning)
            {
                // Rays are cast from a Camera on this same GameObject, so this component must sit
                // on the camera object.
                var ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A click that hits nothing does nothing.
                if (!Physics.Raycast(ray, out hit))
                {
                    return;
                }
                if (hit.collider.CompareTag("Gamepiece"))
                {
                    // Clicking one of the side's own pieces switches the selection. Clicking an
                    // enemy piece does nothing.
                    if (hit.collider.GetComponent<Gamepiece>().PlayerNumber == TurnPlayerNumber)
                    {
                        if (currentlySelectedPiece != null)
                        {
                            currentlySelectedPiece.Deselect();
                        }
                        currentlySelectedPiece = hit.collider.GetComponent<Gamepiece>();
                        currentlySelectedPiece.Select();
                    }

                }
                else if (hit.collider.CompareTag("Cell"))
                {
                    if (currentlySelectedPiece != null)
                    {
                        Cell cell = hit.collider.GetComponent<Cell>();

                        // A cell click moves the piece only when the cell is one of the selected
                        // piece's PossibleMoves. Otherwise nothing happens and the piece stays
                        // selected.
                        foreach (Cell currentMove in currentlySelectedPiece.PossibleMoves)
                        {
                            if (currentMove == cell)
                            {
                                StartCoroutine(MoveGamepiece(currentlySelectedPiece, cell));
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (PlayerPrefs.GetInt("GameMode") == 3 || UseAI)
            {
                // Apart from this check on the side, clicks are handled exactly as in the hot-seat
                // branch above.
                if (Input.GetMouseButtonDown(0) && PlayerNumber == TurnPlayerNumber && !moveRunning)
                {
                    var ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (!Physics.Raycast(ray, out hit))
                    {
                        return;
                    }
                    if (hit.collider.CompareTag("Gamepiece"))
                    {
                        if (hit.collider.GetComponent<Gamepiece>().PlayerNumber == TurnPlayerNumber)
                        {
                            if (currentlySelectedPiece != null)
                            {
                                currentlySelectedPiece.Deselect();
                            }
                            currentlySelectedPiece = hit.collider.GetComponent<Gamepiece>();
                            currentlySelectedPiece.Select();
                        }

                    }
                    else if (hit.collider.CompareTag("Cell"))
                    {
                        if (currentlySelectedPiece != null)
                        {
                            Cell cell = hit.collider.GetComponent<Cell>();

                            foreach (Cell currentMove in currentlySelectedPiece.PossibleMoves)
                            {
                                if (currentMove == cell)
                                {
                                    StartCoroutine(MoveGamepiece(currentlySelectedPiece, cell));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches to the quadrant camera for the piece's cell, aims it at the piece and turns the
    /// other three off. Toggling the chosen camera re-activates it even when it was already on. The
    /// bounds include 5 in the lower halves, so a piece at (5, 7) uses TopDownCameraW.
    /// </summary>
    void ActionCamera(Gamepiece gamePiece)
    {
        if (gamePiece.CurrentCell.CellID.x <= 5 && gamePiece.CurrentCell.CellID.y <= 5)
        {
            TopDownCamera.LookAt = gamePiece.gameObject.transform;
            TopDownCamera.gameObject.SetActive(false);
            TopDownCamera.gameObject.SetActive(true);
            TopDownCameraE.gameObject.SetActive(false);
            TopDownCameraS.gameObject.SetActive(false);
            TopDownCameraW.gameObject.SetActive(false);
        }
        else if (gamePiece.CurrentCell.CellID.x > 5 && gamePiece.CurrentCell.CellID.y <= 5)
        {
            TopDownCameraE.LookAt = gamePiece.gameObject.transform;
            TopDownCameraE.gameObject.SetActive(false);
            TopDownCameraE.gameObject.SetActive(true);
            TopDownCameraS.gameObject.SetActive(false);
            TopDownCameraW.gameObject.SetActive(false);
            TopDownCamera.gameObject.SetActive(false);
        }
        else if (gamePiece.CurrentCell.CellID.x <= 5 && gamePiece.CurrentCell.CellID.y > 5)
        {
            TopDownCameraW.LookAt = gamePiece.gameObject.transform;
            TopDownCameraW.gameObject.SetActive(false);
            TopDownCameraW.gameObject.SetActive(true);
            TopDownCamera.gameObject.SetActive(false);
            TopDownCameraE.gameObject.SetActive(false);
            TopDownCameraS.gameObject.SetActive(false);
        }
        else if (gamePiece.CurrentCell.CellID.x > 5 && gamePiece.CurrentCell.CellID.y > 5)
        {
            TopDownCameraS.LookAt = gamePiece.gameObject.transform;
            TopDownCameraS.gameObject.SetActive(false);
            TopDownCameraS.gameObject.SetActive(true);
            TopDownCamera.gameObject.SetActive(false);
            TopDownCameraE.gameObject.SetActive(false);
            TopDownCameraW.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the AI piece to answer the defender's move. Starting from the first entry of AIPieces,
    /// it keeps whichever piece has the smaller straight-line CellID distance to target, for
    /// example 5 from (2, 1) to (5, 5). AIPieces must not be empty. On reaching a piece already
    /// next to target, it stops scanning and returns the best found so far.
    /// </summary>
    Gamepiece ClosestPieceTo(Gamepiece target)
    {
        float closestDistance = 100;
        float pieceDistance = 100;
        Gamepiece closest = AIPieces[0];
        foreach (Gamepiece piece in AIPieces)
        {
            bool skipThis = false;
            foreach (Gamepiece p in piece.SurroundingEnemies(piece))
            {
                if (p == target)
                {
                    skipThis = true;
                    break;
                }
            }
            if (skipThis)
            {
                break;
            }

            // Recomputed from closest on every pass, so the starting value of 100 is never used in
            // a comparison.
            closestDistance = Vector2.Distance(closest.CurrentCell.CellID, target.CurrentCell.CellID);
            pieceDistance = Vector2.Distance(piece.CurrentCell.CellID, target.CurrentCell.CellID);
            if (pieceDistance < closestDistance)
            {
                closest = piece;
                closestDistance = pieceDistance;
            }
        }
        return closest;
    }

    /// <summary>
    /// Scores each cell the piece can reach and returns the highest-rated one. It returns the
    /// piece's own cell when no candidate scores above 0.
    /// </summary>
    Cell GetBestMove(Gamepiece gamePiece)
    {
        List<Cell> potentialMoves = new List<Cell>();

        List<Cell> moves = gamePiece.FindPossibleMoves(gamePiece.CurrentCell.CellID, gamePiece.PlayerNumber > 1 ? Player2Color : Player1Color);

        foreach (Cell potentialCell in moves)
        {
            // A rating of 100, set outside this method, is kept and skips all the scoring below.
            // Any other rating is reset to 0 first.
            if (potentialCell.moveRating != 100)
            {
                potentialCell.moveRating = 0;
            }
            int surroundingEnemyCounterr = 0;
            bool surroundingKing = false;
            // Scoring runs inside this neighbour loop, so the running counter and the king flag
            // are re-scored after every neighbour. With four neighbours, a cell at x = 2 gains 16
            // from the edge bonus alone.
            foreach (Cell cell in potentialCell.SurroundingCells)
            {

                if (cell.occupiedPiece != null)
                {
                    if (cell.occupiedPiece.GetComponent<Gamepiece>().PlayerNumber == 1)
                    {
                        surroundingEnemyCounterr++;
                    }
                    if (cell.occupiedPiece.GetComponent<Gamepiece>().IsKing)
                    {
                        surroundingKing = true;
                    }
                }

                if (potentialCell.moveRating != 100)
                {

                    // For example, with four neighbours where only the second holds a player 1
                    // piece, the running counts 0, 1, 1, 1 add 1 + 2 + 2 + 2 = 7 before any other
                    // bonus.
                    if (surroundingEnemyCounterr == 0)
                    {
                        potentialCell.moveRating += 1;
                    }
                    if (surroundingEnemyCounterr == 1)
                    {
                        potentialCell.moveRating += 2;
                    }
                    if (surroundingEnemyCounterr == 2)
                    {
                        potentialCell.moveRating -= 1;
                    }
                    if (surroundingEnemyCounterr == 3)
                    {
                        potentialCell.moveRating += 1;
                    }
                    if (surroundingKing)
                    {
                        potentialCell.moveRating += 8;//really good if you're moving to king
                    }
                    if (potentialCell.CellID.x == 8 || potentialCell.CellID.x == 9 || potentialCell.CellID.x == 1 || potentialCell.CellID.x == 2)
                    {
                        potentialCell.moveRating += 4; //moving to any of these ids is usually worthwhile
                    }
                    if (potentialCell.CellID.y == 8 || potentialCell.CellID.y == 9 || potentialCell.CellID.y == 1 || potentialCell.CellID.y == 2)
                    {
                        potentialCell.moveRating += 4;//moving to any of these ids is usually worthwhile
                    }
                }
            }
            // Only cells with a positive rating, other than the current cell, become candidates.
            if (potentialCell.moveRating > 0 && potentialCell.CellID != gamePiece.CurrentCell.CellID)
            {
                potentialMoves.Add(potentialCell);
            }
        }
        Cell bestMove = gamePiece.CurrentCell;
        gamePiece.CurrentCell.moveRating = -1;//similar to making the gamepieces a little cautious, so we dont have them wildly moving around.
        foreach (Cell cell in potentialMoves)
        {
            // Strict greater-than keeps the first of several equally rated cells, in the order of
            // moves.
            if (cell.moveRating > bestMove.moveRating && cell.CellID != gamePiece.CurrentCell.CellID)
            {
                bestMove = cell;
            }
        }
        Debug.Log("Best Move: " + bestMove.CellID + " with gamepiece at: " + gamePiece.CurrentCell.CellID);
        return bestMove;
    }

    /// <summary>
    /// Shows the result, naming 1 as the defender and any other number as the attacker, and stops
    /// scaled time. Nothing in this class sets timeScale back.
    /// </summary>
    private void Win(int playerNumber)
    {
        WinText.text = (playerNumber == 1) ? "Defender Wins!" : "Attacker Wins!";
        WinUI.SetActive(true);
        Time.timeScale = 0;
    }

    /// <summary>
    /// Chooses and starts the AI's move. On turn 1 it opens from (5, 1) to Cell21. On the usual
    /// path it chases lastDefenderMoved with the piece that ClosestPieceTo picks and moves that
    /// piece to the cell GetBestMove chooses.
    /// </summary>
    private void AIMove()
    {
        if (TurnNumber == 1)
        {
            foreach (Gamepiece p in AIPieces)
            {
                if (p.CurrentCell.CellID.x == 5 && p.CurrentCell.CellID.y == 1)
                {
                    StartCoroutine(MoveGamepiece(p, GameObject.Find("Cell21").GetComponent<Cell>()));
                    break;
                }
            }
        }
        else if (TurnNumber == 300)
        {
            if (lastDefenderMoved.CurrentCell.CellID.x < 5 && lastDefenderMoved.CurrentCell.CellID.y < 5)
            {
                foreach (Gamepiece p in AIPieces)
                {
                    if (p.CurrentCell.CellID.x == 1 && p.CurrentCell.CellID.y == 5)
                    {
                        StartCoroutine(MoveGamepiece(p, GameObject.Find("Cell12").GetComponent<Cell>()));
                        break;
                    }
                }
            }
            else if (lastDefenderMoved.CurrentCell.CellID.x > 5 && lastDefenderMoved.CurrentCell.CellID.y < 5)
            {
                foreach (Gamepiece p in AIPieces)
                {
                    if (p.CurrentCell.CellID.x == 9 && p.CurrentCell.CellID.y == 5)
                    {
                        StartCoroutine(MoveGamepiece(p, GameObject.Find("Cell92").GetComponent<Cell>()));
                        break;
                    }
                }
            }
            else if (lastDefenderMoved.CurrentCell.CellID.x > 5 && lastDefenderMoved.CurrentCell.CellID.y > 5)
            {
                foreach (Gamepiece p in AIPieces)
                {
                    if (p.CurrentCell.CellID.x == 9 && p.CurrentCell.CellID.y == 5)
                    {
                        StartCoroutine(MoveGamepiece(p, GameObject.Find("Cell98").GetComponent<Cell>()));
                        break;
                    }
                }
            }
            else if (lastDefenderMoved.CurrentCell.CellID.x < 5 && lastDefenderMoved.CurrentCell.CellID.y > 5)
            {
                foreach (Gamepiece p in AIPieces)
                {
                    if (p.CurrentCell.CellID.x == 5 && p.CurrentCell.CellID.y == 9)
                    {
                        StartCoroutine(MoveGamepiece(p, GameObject.Find("Cell29").GetComponent<Cell>()));
                        break;
                    }
                }
            }
        }
        else
        {
            // By now a defender move has run, so lastDefenderMoved is set.
            Gamepiece piece = ClosestPieceTo(lastDefenderMoved);
            // Selected so that SetPlayerTurn deselects it when the move ends.
            currentlySelectedPiece = piece;
            currentlySelectedPiece.Select();
            StartCoroutine(MoveGamepiece(piece, GetBestMove(piece)));
        }

    }

    public IEnumerator WaitForOpponent()
    {

        yield return new WaitForSeconds(3f);
        // After three seconds, requests the current challenge state from the backend and handles
        // its last turn as a turn message. Errors are only logged.
        new GetChallengeRequest().SetChallengeInstanceId(CurrentGame.challengeID)
        .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                            Debug.Log(response.Errors);
                        }
                        else
                        {
                            // Passing the fetched challenge through TurnTakenHandler applies all
                            // of its checks, so a turn that was already applied is ignored rather
                            // than replayed.
                            TurnTakenHandler(new ChallengeTurnTakenMessage { Challenge = response.Challenge });
                        }
                    });

    }

    public void RefreshButton()
    {
        // Each press starts its own delayed request. Repeated presses fetch repeatedly, and the
        // handler's checks drop the turns that were already applied.
        StartCoroutine(WaitForOpponent());
    }
    public void BackToMenuButton()
    {
        // Leaving the scene destroys this object, which runs OnDestroy and removes the turn
        // listener.
        SceneManager.LoadScene(0);
    }



}
