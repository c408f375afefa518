// The engine's part of the start: builds in code the objects of the two scenes that the game's
// scripts look up, as the engine would load them from its scene files.
using System.Collections.Generic;
using Cinemachine;
using GameSparks.Platforms;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register links scene index 0 to Menu and index 1 to Board; index 0 is the one Program.Start
/// loads.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene(0, Menu);
        Host.RegisterScene(1, Board);
    }

    /// <summary>
    /// tag defaults to "Untagged", and a null parent leaves the object at the root. The active
    /// state is set last, after the tag and the parent.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", bool active = true)
    {
        GameObject gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.SetParent(parent?.transform);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Prefab objects are made at the root, and the same object is returned so that callers add its
    /// components and children after MakePrefab.
    /// </summary>
    static GameObject Prefab(string name, string tag = "Untagged")
    {
        GameObject prefab = Make(name, null, tag);
        Host.MakePrefab(prefab);
        return prefab;
    }

    /// <summary>
    /// The new object is a child named name under parent, or a root object when parent is null. The
    /// component is returned, so callers reach its object through gameObject.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component, new() => Make(name, parent).AddComponent<T>();

    static void Menu()
    {
        // GameSparksPoller keeps its object across scene loads, so this check stops a return to
        // the menu from adding a second poller.
        if (GameObject.Find("GameSparks") == null)
            Make("GameSparks").AddComponent<GameSparksPoller>();

        GameObject canvas = Make("Canvas");
        GameObject menu = Make("Menu", canvas);
        menu.AddComponent<Text>();
        menu.AddComponent<AudioSource>();
        CreditScroll credits = menu.AddComponent<CreditScroll>();
        credits.Credits = new List<string> { "A game of tafl", "Code: the tafl team", "Thanks for playing" };
        credits.typeDelay = 0.05f;
        credits.sentenceDelay = 1;
        credits.Loop = true;
        // The how-to-play window starts hidden, with both pages' texts and images hidden inside
        // it.
        credits.HowToPlayWindow = Make("HowToPlayWindow", canvas, active: false);
        credits.HowToPlayTexts = new List<GameObject>();
        credits.HowToPlayImages = new List<GameObject>();
        // Two pages are built; each list holds page 1 at index 0.
        for (int page = 1; page <= 2; page++)
        {
            Text text = Add<Text>("HowToPlayText" + page, credits.HowToPlayWindow);
            text.text = "How to play, page " + page;
            text.gameObject.SetActive(false);
            credits.HowToPlayTexts.Add(text.gameObject);
            credits.HowToPlayImages.Add(Make("HowToPlayImage" + page, credits.HowToPlayWindow, active: false));
            // page - 1 is the index of the image object added on the line above.
            credits.HowToPlayImages[page - 1].AddComponent<Image>();
        }
        credits.NextButton = Add<Button>("NextButton", credits.HowToPlayWindow);

        // APIManager's object carries the tag APIManager as well as the name.
        GameObject api = Make("APIManager", canvas, "APIManager");
        // One hidden panel is shared: APIManager and CreditScroll both hold it, and the online UI
        // is built under it.
        GameObject panel = Make("OnlinePanel", api, active: false);
        api.AddComponent<APIManager>().OnlinePanel = panel;
        credits.OnlinePanel = panel;
        UserManager user = api.AddComponent<UserManager>();
        user.userNameText = Add<Text>("UserName", panel);
        user.profilePic = Add<Image>("ProfilePicture", panel);

        FriendManager friends = Add<FriendManager>("Friends", panel);
        friends.friendsgrid = Make("FriendsGrid", panel);
        // The entry, invite and running-game prefabs are built the same way: children are made
        // under the prefab object, and the component added to it holds those children's Text,
        // Image and Button components.
        friends.friendEntryPrefab = Prefab("FriendEntry");
        FriendEntry friend = friends.friendEntryPrefab.AddComponent<FriendEntry>();
        friend.nameLabel = Add<Text>("FriendName", friend.gameObject);
        friend.friendPic = Add<Image>("FriendPicture", friend.gameObject);
        friend.challengebutton = Add<Button>("ChallengeButton", friend.gameObject);

        ChallengeManager challenges = Add<ChallengeManager>("Challenges", panel);
        challenges.inviteGrid = Make("InviteGrid", panel);
        challenges.invitePrefab = Prefab("GameInvite");
        GameInvite invite = challenges.invitePrefab.AddComponent<GameInvite>();
        invite.challengeName = Add<Text>("ChallengerName", invite.gameObject);
        invite.challengeMsg = Add<Text>("ExpiryMessage", invite.gameObject);
        invite.challengePic = Add<Image>("ChallengerPicture", invite.gameObject);
        challenges.runningGrid = Make("RunningGrid", panel);
        challenges.runningPrefab = Prefab("RunningGame");
        RunningGame running = challenges.runningPrefab.AddComponent<RunningGame>();
        running.challengeLabel = Add<Text>("ChallengeLabel", running.gameObject);
        running.statusLabel = Add<Text>("StatusLabel", running.gameObject);
        running.playButton = Add<Button>("PlayButton", running.gameObject);
    }

    /// <summary>
    /// Pieces are tagged Gamepiece; the collider sits height units above the piece's origin with
    /// radius 0.9. All three pieces are made with height 1.
    /// </summary>
    static GameObject Piece(string name, float height)
    {
        GameObject piece = Prefab(name, "Gamepiece");
        piece.AddComponent<Gamepiece>();
        piece.AddComponent<Animation>();
        SphereCollider collider = piece.AddComponent<SphereCollider>();
        collider.center = new Vector3(0, height, 0);
        collider.radius = 0.9f;
        return piece;
    }

    static void Board()
    {
        // Created first, so that the board exists when GameManager starts.
        Gameboard board = Make("Gameboard", null, "Gameboard").AddComponent<Gameboard>();
        board.CellSpacing = 2;
        // Cells are their own prefab, tagged Cell, with a renderer and a collider of radius 1.
        board.CellMesh = Prefab("Cell", "Cell");
        board.CellMesh.AddComponent<MeshRenderer>();
        board.CellMesh.AddComponent<SphereCollider>().radius = 1;
        board.KingCellMat = new Material();
        board.King = Piece("King", 1);
        board.Guard = Piece("Guard", 1);
        board.Enemy = Piece("Enemy", 1);

        // GameManager lives on the object tagged MainCamera, next to the camera and an audio
        // source; its piece lists start empty.
        GameObject camera = Make("MainCamera", null, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        GameManager game = camera.AddComponent<GameManager>();
        game.AIPieces = new List<Gamepiece>();
        game.PlayerPieces = new List<Gamepiece>();
        // Colour components run from 0 to 1 as red, green and blue.
        game.Player1Color = new Color(0.2f, 0.4f, 1);
        game.Player2Color = new Color(0.8f, 0.1f, 0.1f);
        game.KingColor = new Color(1, 0.8f, 0);
        game.Player1Name = "Defender";
        game.Player2Name = "Attacker";
        // The four top-down cameras, the overview camera and the stats text are all root objects.
        game.TopDownCamera = Add<CinemachineVirtualCamera>("TopDownCamera", null);
        game.TopDownCameraE = Add<CinemachineVirtualCamera>("TopDownCameraE", null);
        game.TopDownCameraS = Add<CinemachineVirtualCamera>("TopDownCameraS", null);
        game.TopDownCameraW = Add<CinemachineVirtualCamera>("TopDownCameraW", null);
        game.Overview = Add<CinemachineVirtualCamera>("Overview", null);
        game.TextStats = Add<TextMesh>("TextStats", null);

        GameObject canvas = Make("Canvas");
        game.PlayerName = Add<Text>("PlayerName", canvas);
        game.turnCounter = Add<Text>("TurnCounter", canvas);
        game.TurnUI = Make("TurnUI", canvas);
        game.TurnUI.AddComponent<Animator>();
        // WinUI is created active, gets its WinText child, and is then hidden; the waiting screen
        // is created hidden from the start.
        game.WinUI = Make("WinUI", canvas);
        game.WinText = Add<Text>("WinText", game.WinUI);
        game.WinUI.SetActive(false);
        game.waitingScreen = Make("WaitingScreen", canvas, active: false);
        game.waitingScreen.AddComponent<Text>().text = "Waiting for the opponent's move";
    }
}
