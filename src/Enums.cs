/*
 * Declares the value sets that the game's parts share: kinds of items, goods, coins, cars, scene
 * objects, menu buttons and dialog pages, and the steps of the state machines for cars, engines,
 * smoke, bus doors, pedestrians, menus and chats. No member sets its own number, so each value is
 * its place in the list counting from 0, and a field of any of these types reads as its first
 * member until it is set.
 */
namespace TCar
{
    // Order matters where an enum indexes a scene list (see the comment on each).

    // children of "GameCon/Items", child 0 = None (ItemMaster.itemNone)
    public enum ItemType { None, LightArmour, ShortSword, MagicWand, SmallAxe, GoldStone, VikingHelmet, MagicScroll, HeartStone, MagicLamp, WesternHat, KnightShield }
    // children of "GameCon/Missions", child 0 = None (MissionMaster.missionNone)
    public enum MissionType { None, DeliverGold, FindLamp }
    public enum MissionStatus { None }
    // children of "GameCon/Icons"
    public enum IconType { IconCarInventory, IconCarMissions, IconPersonWishes, IconPersonWishCandle }
    // names of the children of "SceneStatic/Shells/" (ShellMaster checks them)
    public enum ShellType { None }
    // GuiDialogs' bloom order; TreeMaster.getTree indexes its trees by it
    public enum BloomType { Home, Resids, Person, Car }
    // HomeProperty levels 0..3 (HomeControl.cs, HomeMaster level texts)
    public enum Protections { Community, Basic, High, Full }
    /// <summary>
    /// Four members as well, so its values also run 0..3, in step with Protections.
    /// </summary>
    public enum Maintenances { Minimal, Decent, Cozy, Excellent }

    public enum ItemConcern { None, Owned, Wished }
    public enum LoadType { Load, Unload }
    /// <summary>
    /// Members 1 to 11 follow ItemType's order one for one, so ItemLamp and MagicLamp are both 9;
    /// that match lasts only while both lists keep this order, and the gems come after all the
    /// items.
    /// </summary>
    public enum GoodType { None, ItemArmor, ItemSword, ItemWand, ItemAxe, ItemGold, ItemHelmet, ItemScroll, ItemHeart, ItemLamp, ItemHat, ItemShield, GemDiamond, GemStar5 }
    public enum GoodGroup { Items, Gems }
    /// <summary>
    /// GoodState and CoinState share one member list, so both Fading values are 2.
    /// </summary>
    public enum GoodState { Free, Active, Fading }
    public enum CoinType { None, Copper, Silver, Golden }
    public enum CoinState { Free, Active, Fading }
    public enum PrizeState { Sleeping, Moving }
    public enum ScoreState { Normal, Inflating, Deflating }
    public enum PopType { RoadCoins, CarCoins, CarGoods }
    public enum PopKind { Any, Pattern, List }
    public enum PopRun { Norm, Atomic }
    public enum CooSpace { World, Screen }

    public enum CarType { None, Mini, Van, Bus }
    public enum CarState { Normal, Broken, Exploded }
    public enum CarAimPos { None, isMe, isNear, isFar }
    public enum CarCanChange { Always, IfNotTaken }
    public enum CarDirections { Left, Ahead, Right }
    public enum CarDriveQuality { Calm, Curvy, Turning, Wildly }
    public enum EngineState { Off, Starting, Idling, Running, Stopping }
    public enum DamageType { Unknown, Body, Gear }
    public enum SmokeType { None, Ball, Cloud }
    public enum SmokeState { Asleep, Wakeup, Active, Fading }
    public enum Shocker { Sphere, Torus }
    public enum BusDoorsState { Closed, Opening, Open, Closing }
    /// <summary>
    /// SceneRouter.findNextGoal searches only for BusStop, taking the nearest bus station; for
    /// Other or BusDoor it leaves find with no object and an infinite distance, and
    /// SceneRouter.init gives its own pointer goal the type Other.
    /// </summary>
    public enum SceneGoalType { Other, BusStop, BusDoor }
    /// <summary>
    /// CrowdControl.start sends every guy on BusTrip once, on the first import or running frame.
    /// </summary>
    public enum GuyStory { Nothing, BusTrip }
    public enum GuyPhase { Nothing, StartBusTrip, FindBusStop, WalkToBusStop, WaitForBus, WalkToBus, EnterBus, RidingBus, LeaveBus }
    public enum GuyMoveState { Resting, Starting, Walking, Stopping }

    public enum GameMode { InMenu, InGame }
    /// <summary>
    /// Value 0, iWEB, is what GameSetup.Basics.platform holds until it is set.
    /// </summary>
    public enum Platform { iWEB, iANDROID }
    public enum FadeShader { Gray, Sepia }
    public enum ObjectClass { Cars, Houses }
    public enum ObjectType { None, CarMe, Car, Home, LeafTree, BusStop, GasStation, School }
    public enum GismoType { ThisCar, Clear, Keep }
    public enum AimHand { Off, Picked, Dragging, Dropped }
    public enum HandEvent { Pick, Drag, Drop, Apply }

    public enum DiaBook { Closed, Opening, Open, Closing, OpenClose }
    public enum DiaBookPage { None, HomeBloom, HomeAbout, HomeProtect, HomeMaintain, ResidsBloom, PersonBloom, PersonAbout, PersonTalk, PersonInventory, PersonMissions, CarBloom, CarInfo, CarStats, CarInventory, CarMissions }
    public enum BloomFlow { Disabled, Start, Blooming, Bloomed, Centering, Centered, Fading }
    public enum PanelFlow { Disabled, Start, Inflating, Inflated, Texting, Ready, Closing }
    public enum PanelType { About, Protect, Maintain, Stats, Inventory, Missions, Info }
    public enum InfoType { NotInCar, NotInReach }
    /// <summary>
    /// None is 0, so a ButtonType field that is never set reads as None.
    /// </summary>
    public enum ButtonType { None,
        BoomScene, BoomHome, BoomAbout, BoomProtect, BoomMaintain, BoomResidents, BoomPerson, BoomTalk, BoomWishes, BoomGive, BoomStats, BoomInventory, BoomMissions,
        PaneBack, PaneClose, PanePrev, PaneNext, PaneAction, PaneOk, PaneYes, PaneNo,
        BubbleSpeakerArea, BubbleBrowserPrev, BubbleBrowserNext, BubbleBrowserExit, BubbleOptionsAnswer }
    public enum ChatFlow { Disabled, ChatStarts, PersonSpeaks, PlayerChooses, PlayerAnswers, ChatEnds }
    public enum ChatPageType { Story, Question }
    public enum ChatPagePos { None, Top, Mid, End }
    public enum ChatAnswer { Yes, No, Ok, Thanks, Sorry, SorryNeedToGo, IWillHelpYou, IAcceptThis, PleaseGoOn, ImAllEars, IAgree, DontWorry, WhyNot, SureWhyNot, IUnderstand, WillBeBack }
}
