/*
 * Drives one snake-like participant on the CellManager grid, either the human or a bot. It claims
 * a starting block of cells, moves cell by cell leaving pooled trail segments, and captures the
 * enclosed area when it comes back to its own territory. Update decides when the object has
 * reached nextCell and picks the following cell, while FixedUpdate only slides the transform
 * toward nextCell, so both share nextCell, currentCellId and currentDirection. Entering a cell
 * that carries a trail makes that trail's owner burn its tail segment by segment, and a finished
 * burn ends in Die. Die clears the trail and then, usually after an explosion, respawns the human
 * with an extra life, shows the game-over screen, or releases owned cells in ProceedToDeath. The
 * trail state in tailGoList, tailhash and isAlreadyBurning is shared by addTail, closePath,
 * BurnTail and the burn coroutines, and cleanTail resets all three together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean.Touch;
using System.Linq;
using DG.Tweening;

public class Player : MonoBehaviour
{
    /// <summary>
    /// When false the object is a bot: Start gives it a random name and start cell, Update steers
    /// it through BotChooseDir, and ProceedToDeath destroys it and may spawn a replacement instead
    /// of ending the game.
    /// </summary>
    public bool isPlayer = true;
    /// <summary>
    /// Distance per second handed to Vector3.MoveTowards in FixedUpdate; with speed 0.1 and the
    /// default 0.02 s fixed step the object covers 0.002 units per step, so a target one unit away
    /// takes 500 steps.
    /// </summary>
    public float speed = 0.1f;
    public int headId = 1;
    /// <summary>
    /// Compared numerically: any value below Common.DIRECTION_TOP, such as DIRECTION_STOP, freezes
    /// movement in Update. Keyboard, swipes, Space and the birth animation all write it, and the
    /// value in effect when a cell is reached decides the next cell.
    /// </summary>
    public int currentDirection = Common.DIRECTION_RIGHT;

    /// <summary>
    /// Id of nextCell; Update sets both together on arrival, so when addTail runs it names the cell
    /// just reached, and GetNextCell starts from it.
    /// </summary>
    public int currentCellId = 190;
    /// <summary>
    /// Replaced in Start by the CellManager player counter, so ids start at 1. The same id is
    /// written into cell.playerId for trail cells and passed to Capture for territory; zero in
    /// cell.playerId means no trail.
    /// </summary>
    public int playerId = 1;
    public int tailLength = 3;
    /// <summary>
    /// Target cell: FixedUpdate moves toward it every physics step and Update treats reaching its
    /// exact coordinates as arrival.
    /// </summary>
    private Cell nextCell;

    /// <summary>
    /// Set by Die and cleared by Respawn; while true Update does nothing, and for the human it
    /// makes repeated Die calls return at once.
    /// </summary>
    public bool died = false;
    /// <summary>
    /// Trail segments in the order they were laid, oldest first; index 0 is the segment that left
    /// the territory and is where closePath starts its area scan. BurnTail indexes segments by
    /// their position in this list.
    /// </summary>
    public List<GameObject> tailGoList = new List<GameObject>();

    /// <summary>
    /// Cells this object has claimed; score is recomputed from its Count. Entries can later belong
    /// to someone else, which is why ProceedToDeath checks the owner before counting or releasing.
    /// </summary>
    public List<Cell> ownedCells = new List<Cell>();
    /// <summary>
    /// Only a default: StartPosition replaces it with ColorManager.AssignColor, and the color is
    /// passed back through RemovePlayer on death.
    /// </summary>
    public Color color = new Color(1f, 0.4f, 0.4f);

    public bool isCurrentPlayer = true;

    public GameObject tailPrefab;
    public GameObject tailTurnPrefab;

    /// <summary>
    /// Object carrying the TextMesh name label; it stays hidden until a base is created and is
    /// hidden again on the human's death.
    /// </summary>
    public GameObject pseudo;
    public GameObject crown;

    /// <summary>
    /// Start uses it for the first placement, CreateBase overwrites it with the cell the base was
    /// built from, and Respawn returns the human to that cell.
    /// </summary>
    private int startCurrentCellId;

    /// <summary>
    /// Territory size, set from ownedCells.Count when the base is made or grown and when the human
    /// dies; DelayedDeath passes it to GameEnd.
    /// </summary>
    public int score = 0;
    /// <summary>
    /// Counted in Update each time this object enters a cell holding another object's trail.
    /// </summary>
    public int kill = 0;
    /// <summary>
    /// Hides the inherited Object.name; bots get a random entry from listName in Start, and the
    /// label text is set from it.
    /// </summary>
    public new string name;

    /// <summary>
    /// Comma-separated display names for bots, written as two literals joined by +; Start splits on
    /// every comma, so a name may contain spaces but not a comma.
    /// </summary>
    string listName = "Marine,Venita,Kristal,Vera,Cecil,Malik,Elane,Edison,Estella,Halina,Vertie,Maye,Magdalen,Ethan,Jodi,Narcisa,Marjory,Jed,Ellsworth,Melaine,Wallace,Hipolito,Arturo,Wiley,Hunter,Ollie,Scottie,Willie,Billie,Hank,Les,Cameron,Jesse,Victor,Royce,Marcelino,Hector,Bertram,Norbert,Renato,3D Waffle,Hightower,Papa Smurf,57 Pixels,Hog Butcher,Pepper Legs,101,Houston,Pinball Wizard,Accidental Genius,Hyper,Pluto,Alpha,Jester,Pogue,Airport Hobo,Jigsaw,Prometheus,Bearded Angler,Joker's Grin,Psycho Thinker,Beetle King,Judge,Pusher,Bitmap,Junkyard Dog,Riff Raff,Blister,K-9,Roadblock,Bowie,Keystone,Rooster,Bowler,Kickstart,Sandbox,Breadmaker,Kill Switch,Scrapper,Broomspun,Kingfisher,Screwtape,Buckshot,Kitchen,Sexual Chocolate,Bugger,Knuckles,Shadow Chaser,Cabbie,Lady Killer,Sherwood Gladiator,Candy Butcher,Liquid Science,Shooter,Capital F,Little Cobra,Sidewalk Enforcer,Captain Peroxide,Little General,Skull Crusher,Celtic Charger,Lord Nikon,Sky Bully,Cereal Killer,Lord Pistachio,Slow Trot,Chicago Blackout,Mad Irishman,Snake Eyes,Chocolate Thunder,Mad Jack,Snow Hound,Chuckles,Mad Rascal,Sofa King,Commando,Manimal,Speedwell,Cool Whip,Marbles,Spider Fuji,Cosmo,Married Man,Springheel Jack,Crash Override,Marshmallow,Squatch,Crash Test,Mental,Stacker of Wheat,Crazy Eights,Mercury Reborn,Sugar Man,Criss Cross,Midas,Suicide Jockey,Cross Thread,Midnight Rambler,Swampmasher,Cujo,Midnight Rider,Swerve,Dancing Madman,Mindless Bobcat,Tacklebox,Dangle,Mr. 44,Take Away,Dark Horse,Mr. Fabulous,Tan Stallion,Day Hawk,Mr. Gadget,The China Wall,Desert Haze,Mr. Lucky,The Dude,Digger,Mr. Peppermint,The Flying Mouse,Disco Thunder,Mr. Spy,The Happy Jock,Disco Potato,Mr. Thanksgiving,The Howling Swede,Dr. Cocktail,Mr. Wholesome,Thrasher,Dredd,Mud Pie Man,Toe,Dropkick,Mule Skinner,Toolmaker,Drop Stone,Murmur,Tough Nut,Drugstore Cowboy,Nacho,Trip,Easy Sweep,Natural Mess,Troubadour,Electric Player,Necromancer,Turnip King,Esquire,Neophyte Believer,Twitch,Fast Draw,Nessie,Vagabond Warrior,Flakes,New Cycle,Voluntary,Flint,Nickname Master,Vortex,Freak,Nightmare King,Washer,Gas Man,Night Train,Waylay Dave,Glyph,Old Man Winter,Wheels,Grave Digger,Old Orange Eyes,Wooden Man,Guillotine,Old Regret,Woo Woo,Gunhawk,Onion King,Yellow Menace,High Kingdom Warrior,Osprey,Zero Charisma,Highlander Monk,Overrun,Zesty Dragon\u00A0,Zod,Mammoth 2,Blinker,FearLeSS,Slug-em-dog,RawSkills,Danqqqqq,3P-own,VileHero,Predator,Freaky Ratbuster,NeoGermal,FireBrang,Fatsy Bear,HolyCombo,ThickSKN,Dark Matter,BuffFreak,HOV,2nd Hand Joe,ThermalMode,Flotsams54,Redneck Giorgio,CodeExia,Roadspike,Mechani-Man,Kazami of Truth,Gbbledgoodk,High Beam,Eye Devil,Swing Setter,Tea Kettle,MrOnsTr,Wrangler Jim,Flint Cast-Iron,Kinged,Lucifurious,Lewd Dice,RZR,LerveDr,Flyswat Briggs,Legacy,Shade Nightman,PP Dubs,Prone,Hemingway Mirmillone,Scooby Did,Stealth,Slinger,Preach Man,Unseen,Crossing Guard,Bad Bond,Force,FRMhndshk,Easy Mac,Sky,SkyGod,Toxic-oxide,Silent,GiddeeUP,Irish Dze,Apex,DragonBlood,Tse Tse Guy,Shay,IceDog,Dallas Foxface,Sloth,Lounge Master,Sprinkle Lovenuts,Sokol,DeathDancer,Zorkle Sporkle,Skool,Pompeii Unicorn,Noise Toy,Flash,Achilles Mountain,Whip Chu,Elektrik,Bad Badminton,Sly Silvermoon,LocKz,THRESHmSTR,Tin Mutt,ReiGnZ,High-Fructose,Sweet Bacon,Coldy,Sepukku,Crazy Rox,Beo,Valley Guardian,1st Degree,Ice,Sw00sh,Bom Crossed,Unleashed,Ba1t,Sick Saurus,Corny,SneakerKid,Mad Viral,Steel,ShadowFax,Clang Glyph,Ex0tic,Hermopolis,xFRST,VPR,ManManMan,Mosquit-No,LyRz,Firedog,ELLerG!c,Lime,German Coach,Hex Panther,Energy,Y0dler,xSTORMx,Blade,WeldMaster,Die Slice,Tunez,Steel Cut Toe,Free Ham,Truth,Forger,Dr. Jam Man,Lskeee,Black Walnut,Seattle Jay,Pexxious,Journeyman,RDTN,Venious,Plegasus,Whip 2T,Grotas,Carrot Joker,Skirble,Sherm,Switch,Solitaire,Gro,Hobo Samurai,Prof. Smirk,Indestructible Potato,Good William,GuTzd,Kamikaze Grandma,Infinite Hole,Are Ess Tee,Badger the Burglar,Sw33per,Sir Squire,Mauve Cactus,Hidden Tree,Deano,Bruh,AxelRoad,Uncle Buddy,Fadey,Goldman,Copilot,Z-Boy,Fl00d,Bones,DZE,Danger Menace,Vermilion,Muzish,Hang 11,TrinitySoul,Cooger,Delicious Wing,BlackExcalibur,Kazmii,Doz,Risen,AirportHobo XD,Prez Dog,ShadowDancer,Cumulo,Baked ZD,Con Mammoth,D-Hog-Day,Pinball Esq,CommandX,Houston Rocket,Third Moon,Stallion Patton,Hyper Kong,Elder Pogue,Rando Tank,JesterZilla,Lord Theus,Omega Sub,JigKraken,Uncle Psycho,Station WMD,FrankenGrin,Sir Shove,Goatee Shield,The Final Judgement,Trash Master,Bug Blitz,Landfill Max,Knight Light,Bit Sentinel,K-Tin Man,Father Abbot,Blistered Outlaw,Scare Stone,Admiral Tot,RedFeet,Chew Chew,Scrapple,Renegade Slugger,Solo Kill,Prof. Screw,ManMaker,RedFisher,Trick Baron,General Broomdog,Automatic Slicer,Shadow Bishop,Raid Bucker,Fist Wizard,Centurion Sherman,Atomic Blastoid,Doz Killer,Don Stab,Bootleg Taximan,Liquid Death,Earl of Arms,FlyGuardX,Baby Brown,Gov Skull,Guncap Slingbad,General Finish,Sky Herald,Pistol Hydro,Mt. Indiana,Lope Lope,Greek Rifle,Rocky Highway,Seal Snake,Poptart AK47,Mad Robin,Snow Pharaoh,The Shield Toronto,Jack Cassidy,Saint La-Z-Boy,Twix Bond,Mad Kid,Sultan of Speed,Bazooka Har-de-har,DanimalDaze,Wolf Tribune,Demand Chopper,Super Flick,B@d B0y,Cool Law Topping,Taz Ringer,Frosty Squid,Universe Bullet,Mallow Man,Coma Stalk,Crash Enforcer,Mental Prophet,Scratch Man,Howitzer Rise,Iron Jesus,Suicide Crusher,Eight Patrol,GoldTouch,Troublemasher,CosPlatoon,Midnight Bat,Viceswerve,Saber-RED,Lincoln Rider,BoomerBox,AlertXis,Canine Hannibal,Grabber,Dance Cannon,Darth 44,Stud Buster,Amphibi-Dangerous,Mr. Alien,Brick Mooch,DARK HQ,Sir Shark,Hella Fella,Armed Hawk,Lucky Martian,BuzzMouse,Napoleonic Haze,Tabasco Dracula,BuzzBait,Patton Digger,Red Hot Kevorkian,The Belgian,Thunder Tank,CZR,DreadSherX,Potato Sub,JK Friend,SubWoof330,Dr. WMD,Mud Finger,Tornado Maker,Marine Dre,Mule Lock,Thunder Nut,Round Kick Boomer,Shwatson,Lightening Trip,Stone Boomstick,Grinch Cheese,Storm Master,Cowboy Booter,Popeye Wipeout,King Bass,Insane SweepKick,NecroBull,Gr8 Flick,Duke Electro,Daffy Neo,West Warrior,Doughboy, Esq,Nessie Pork,East Army,Fast FLAK,New Magoo,Rusty Vortex,Slint FUBAR,Master Jetson,Sun Washer,Hoover Spark,King Panther,Sly Bible,Pyscho Hun,Gumby Train,Atlantic Rim,Sapiens,Winter Underdog,Wooden German,Genghis Glyph,Sylvester Eye,High Woo,Grave Scuttlebutt,Old Felix,Low Menace,Guillotine Trigger,Jungle King,Zero Corn,Trigger Warming,Count Eagle,Mustard Centaur,High Deck,Cardinal Rebel,Twiddle Twix,Upper D3ckR,Senior Smurf,Spicy Thunder,HighBomber,Red Pepper,Foot-long Fry,360,Sleepwalker,Mother Hen,Hairpin,Clover Dragon,Teeder,Queen Bee,Ladysmith,Drift,42nd Street,Snapdragon,Mother Night,Heartbreaker,Coffee,The Beekeeper,Racy Lady,Lightweight,Duchess,Abiss,Sneaky Lady,Moxie,Heavenly Connection,Contrary Mary,Tomcat,Raggedy Ann,Little Drunk Girl,Eerie,Acid Queen,Soiled Dove,Necessary Momentum,Hemlock,Cool Whip,Toy Town,Roller Girl,Loot,Easy Street,Alley Cat,Solitaire,New York Mood,Highway,Cream,Trash,Romance Princess,Low Voltage,Emerald Goddess,All Natural,Spellbinder,Nibbler,Hoboken Nightingale,Crumb Cake,Treasure Devil,Rook,Mafia Princess,Essex,Backstreet,Spitfire,Noisy Girl,Homerun Diva,Curio,Trixie,Rope,Magenta,Eye Candy Kitten,Barbwire,Spoiler,Nola,Impulse,Dahlia,Troubled Chick,Runway Darling,Manly,Feline Devil,Bleach,Spooky Electric,Nutmeg,Indigo Red,Dandelion,Tweety,Santa's Little Helper,Marshmallow Treat,Feral Filly,Bleachers,Spunky Chick,Oblivion,Innocent Ghost,Darkside Hooker,Twinkle,Saturn Extreme,Metal Lady,Find It Girl,Bleeker,Star Jammer,Opulent Gamer,Instant Star,Delicious,Undergrad,Sassy Muffin,Microwave,Firecracker,Blink,Star Killer,Palomino,Intimidating Presence,Digital Goddess,Video Game Heroine,Scratch,Mirage,Firefly,Bliss,Steel Heart,Peanut Butter Woman,Iron Butterfly,Delirium,Vixen,Scuffs,Miss Fix It,Flashpoint,Boost,Stickers,Pepper,Jade Fox,Demo,Voodoo Queen,Serendipity,Miss Lucky,Freesia,Burn,Stick Shift,Petite Beauty,Jersey,Demolition Queen,Whipsaw,Shady Lady,Miss Murder,Frenzy,Call Back Queen,Succubus In Training,Pink Nightmare,Kabuki,Despair,Whistler,Shamrock,Miss Mustard,Frosty,Campfire Mama,Sugar Hiccup,Pinup Diva,Kamikaze Granny,Devine Melon,White Swan,Shivers,Moon Cricket,Fuzzy Logic Hottie,Canary Apple Red,Sun Runner,Pitfall,Kimono Goddess,Dewdrop Doll,Wiccan Trouble,Show Off,Moonflower,Gentle Avenger,Chameleon,Sweetness,Pixie,Ladybird,Dez,Wildcat Talent,Silver Cup,Moon Orchid,Golden Cougar,Chapstick,Swedish Pixie,Pockets,Lady Fantastic,Domino,Wild Hair,Skylark,Morbid Angel,Gothic Slacker,Charms,Tall Sally,Proper,Lady In Red,Dora the Destroyer,Winded On Friday,Sleek Assassin,Most Wanted,Granola,Classy Dancer,Tangerine,Purity,Lady Pomegranate,Dream Killer,"+
        "Wings,Woodland Beauty,180,Uluru Walker,Hen Skittle,Bad Beret,Clover Rabbit,TeederSmartie,Mantis Queen,Evil Smith,BearDrift,21st Street,White Dragon,NightWonka,ManBreaker,Cinder Coffee,Pop Bee,Racy Babe,Ella of Light,Taffy Duchess,Abyss Tamer,Lady Katniss,Pixy Mox,Heaven Sent,Scarlet Mary,9Lives,DollFaceKillah,Little Granger,Double Eerie,Acetic Princess,Princess Dove,Jelly Momentum,Po1son,Bridge Whip,Toy Peep,Rink Ruler,Poppin Loot,Street Jolly,NightDream,Dorothy Solitaire,New York Sixlet,Freeway,Juno Cream,Trash Pocky,Bad Princess,Mrs. Voltage,Emerald Vine,M8deUp,Baby Spell,Burst Nibbler,Phoenix Sparrow,ZenaCake,Minty Devil,Fire Queen,Mafia Rapunzel,Twix Esses,Alley Fiend,Spit Turanga,NoiseCake,Knock Out Star,Killer Curio,Trixie Doodle,Twine X,Bat Magenta,Thumb Candy,RZRWRE,Spoiler Betty,Apple Nola,SprkR,Gold Dahlia,Troubled Pie,Bad Beh8vior,Manly Reno,Devil Bread,Chlorine,Jo Jo Spooky,Biscuit Meg,Black Hole Necromancer,Gabriel Dandelion,Tweety Bun Bun,Blood Taker,Ozzie Treat,Feral Cookie,Ember Master,Spunky Sphinx,Pecan Oblivion,Nice Gnome,Darkside Isis,Twinkle Cocoa,VenusXX,Metal Aphrodite,Girl Brownie,MeeP,Athena Star,Gamer Bean,RightN0w2,Delicious Cupid,Undergrad Split,Fire Sass,Microwave Chardonnay,Short Firecracker,Engine Eye,Killer Merlot,Palomino Cake,Intimidation Station,Digital Moonshine,Red Heroine,Freeze Queen,Bourbon Mirage,Firefly Caramel,Saturnalia,Steel Ginger,Gingersnap Woman,Titanium Ladybug,Soda Delirium,S’more Vixen,Cuff Queen,Miss Rum Punch,Flash Protein,Boost Princess,Rummy Stickers,Fresh Peper,Tin Fox,Demo Tequila,Tart Voodoo,Spontan8ty,Lucky Brandy,Twisty Freesia,Dark Burn,Barbera Shift,Juice Petite,Alberta,Queen Ginger,Combo Saw,Shadow Gal,Murder Cherry,Hitch Frenzy,Referee,Berry Succubus,Pink C,Noh Noh,Blue Despair,Snapple Whistler,Shimmy Shammy,Black Mustard,Frosty Snazz,Lumberyard,Sugar Apple,Aqua Diva,Lil Rebel Ma,Divine Bramble,Swan Mustang,Shy Warrior,Moon Peaches,Fuzzy Claws,Red Delicious,Sun Lemon,Pitfall Whiskers,High Heel Goddess,Doll Champagne,Trouble Mittens,Show Boat,Martini Flower,Avenge Paws,Cricket,Sweet Manhattan,Snout Pixie,Pigeon Woman,Dez Bonbon,Wildcat Appaloosa,Silver Agent,Plum Moon,Cougar Fuzz,Alias Stick,Swedish Twizz,Pocket Muzzie,Lady Peach,Sugar Domino,Wild Kitten,Sky Trinity,Morbid Sugar,Slacker Cat,Venom Charms,Tall Honey,Pepper Mouse,Red Woman,Maple Destroyer,Friday Fox,Sleek Zelda,Wanted Candy,Granola Dove,Classy Luck,Plenty Orange,Purity Catnip,Wonder Lady,Tootsie Killer,Bambi Wings,HedgeH0g2,ButterQuest,Skittle Mine,Bad Bunny,Willow Dragon,SmartieQuest,Chip Queen,Reed Lady,DriftDetector,Street Squirrel,White Snare,Night Magnet,RoarSweetie,Poppy Coffee,Polar Bee,Racy Lion,Light Lion,Subzero Taffy,Chasm Face,Mint Ness,Pixie Soldier,DuckDuck,Mum Mary,LifeRobber,Killah Goose,Daffy Girl,Eerie Mizzen,Acid Gosling,Fennel Dove,Jelly Camber,Arsenic Coo,Cool Iris,Toy Dogwatch,Roller Turtle,Marigold Loot,Vicious Street,Alley Frog,Moon Solitaire,New York Winder,Gullyway,Snow Cream,Trash Sling,Romance Guppy,SunVolt,Green Scavenger,Natural Gold,SpellTansy,Lava Nibbler,Phoenix Tetra,TulipCake,Devil Blade,Fire Fish,Sienna Princess,Twin Blaze,Back Bett,Bug Fire,NoiseFire,Koi Diva,Widow Curio,TrixiePhany,Ember Rope,Pink Hopper,BlacKitten,Congo Wire,Betty Cricket,Club Nola,Impulsive Flower,Dahlia Bumble,Devil Chick,Darling Peacock,Reno Monarch,Fire Feline,Flame OUT,Spooky Yellowjacket,Nutmeg Riot,RedMouth,VenusLion,NemesisX,BloodEater,Lunar Treat,Feral Mayhem,Terror Master,Spunky Comet,Fiend Oblivion,Green Ghost,Darkside Orbit,Twinkle Cutlass,Electric Saturn,Metal Star,Pearl Girl,CoB@lt,LunaStar,Diamond Gamer,Star Sword,Cupid Dust,Winter Bite,Sass Burst,MicroStar,Fire Bite,Mud Eye,Starshine,StormCake,Cosmic Presence,Digital Equinox,Twister Hero,Star Scratch,RetroMirage,Black Firefly,Dakota Bliss,Steel Solstice,Blackfire,Texas Butterfly,Delirious Supernova,Blizzard Vixen,Geneva Cuffs,Miss Twilight,CirrusFlash,Paris Boost,StarZen,PepperBurst,London Fox,Demo Zero,Voodoo Cyclone,Tokyo Dream,Lucky Aurora,Twisty Dew,Dallas Burn,Bang Shift,Petite Flurry,Nueva Nova,Ginger Chaos,Ship Whip,Shady Prairie,Murder Matter,CloudFrenzy,Milan Call Back,FireBerry,Pink Stream,Roma Kabuki,Light Despair,SunnySnap,Austin Shamrock,Miss Nova,Frosty Sunshine,Athens Fire,Parallax Sugar,Aqua Monsoon,Berlin Kamikaze,Divine Quasar,Breezy Mustang,Bombay Shivers,Virgo Moon,Fuzzy Rainbow,Kawaii Red,Sun Leo,Sand Whiskers,California Goddess,X-Dew,Wiccan Thunder,Cali Yacht,Moon Radar,Icy Avenger,Lilac Lizard,True Sweetness,Snowflake Pixie,Rosie Bird,Dez North,Jetta Talent,Silver Rose,Moon Laser,Gold Bentley,Daisy Stick,Pixie Taze,Pocket Mazda,Black Fantastic,Domino Combat,Wild Tesla,Sky Dahlia,FLAK Angel,Gothic Gucci,Venom Petunia,SWAT Honey,Pepper Prada,Lady Petal,Helmet Destroyer,Friday Ferrari,Leaf Assassin,Kevlar Wanted,Dove Dolce,Dance Bloom,Orange Teflon,Versace-Cat,Lady Q,Killer Grenade,Bambi Benz";

    public string favoriteDirection = "vertical";

    public List<int> exclusionZone = new List<int>();
    /// <summary>
    /// Bounding box, in cell coordinates, of the human's current trail: TopLeft keeps the smallest
    /// x and largest y, DownRight the largest x and smallest y. All four zero means no trail, the
    /// state cleanTail restores and CreateBase treats as no zone.
    /// </summary>
    public CellCoord exclusionZoneTopLeft = new CellCoord();
    public CellCoord exclusionZoneDownRight = new CellCoord();
    public string debug = string.Empty;
    public int currentEmote = 0;
    public string avatar = string.Empty;

    Cell botObjectiveStartCell;
    Cell botObjectiveEndCell;
    Cell botObjectiveMiddleCell;

    public Sprite turnTail;
    public Sprite tailSprite;

    /// <summary>
    /// Maps each trail index to its segment for the length of a burn, so delayed BurnAfterReading
    /// calls still find a segment by its original index while tailGoList shrinks.
    /// </summary>
    Hashtable tailhash = new Hashtable();

    bool hasUsedRespawn = false;

    public GameObject bornAnimationPrefab;
    GameObject bornAnimation;

    public int aggressivity = 0;
    /// <summary>
    /// True from the first BurnTail until the burn finishes or cleanTail runs; while true,
    /// closePath does nothing and further BurnTail calls are ignored.
    /// </summary>
    bool isAlreadyBurning = false;
    /// <summary>
    /// Checked when the last burning segment disappears: that moment calls Die only while this is
    /// false.
    /// </summary>
    bool stoppedBurning = false;

    public GameObject ExtraLifeAnim;
    /// <summary>
    /// Seconds the extra-life animation lives, also used as the wait before Respawn.
    /// </summary>
    private static float extraLifeAnimDuration = 1;
    /// <summary>
    /// Seconds the explosion object lives; the death coroutine waits all of it, or 70% of it,
    /// before acting.
    /// </summary>
    private static float explosionDuration = 1.3f;
    

    void Start()
    {
        // A sorting order of 32000 keeps the name above trail segments, whose order is
        // hCells*vCells*2+1; on a 100 by 100 grid that is 20001.
        pseudo.GetComponent<MeshRenderer>().sortingOrder = 32000;
        startCurrentCellId = currentCellId;

        if (!isPlayer)
        {
            // Bots start from a random cell anywhere on the map; CreateBase later replaces it with
            // a cell away from the edges.
            int mapSize = CellManager.GetInstance().hCells * CellManager.GetInstance().vCells;
            startCurrentCellId = Random.Range(0, mapSize);
            string[] nameList = listName.Split(',');
            // The integer Random.Range excludes its upper bound, so every index from 0 to Length-1
            // can be picked.
            name = nameList[Random.Range(0, nameList.Length)];
        }

        int minAggressivity = 3;
        int maxAggressivity = 6;
        // Same exclusive upper bound: aggressivity ends up 3, 4 or 5.
        aggressivity = Random.Range(minAggressivity, maxAggressivity);

        // The counter is increased before playerId reads it, so the first object to start gets id
        // 1 and the second id 2; AddPlayer is called between the two steps.
        CellManager.instance.nbJoueur++;
        GameManager.instance.AddPlayer(this.GetComponent<Player>());
        playerId = CellManager.instance.nbJoueur;
        pseudo.GetComponent<TextMesh>().text = name;
        StartPosition();

        if (isPlayer) {
            // Only the human listens to swipes; bots are steered from Update through BotChooseDir.
            LeanTouch.OnFingerDrag += OnFingerDrag;
        }
    }

    /// <summary>
    /// Places the object at startCurrentCellId with a fresh color and builds its base; sprite and
    /// label stay hidden unless CreateBase succeeds. For the human it also aims the camera,
    /// refreshes scores and plays the birth animation, which hides the sprite again for half a
    /// second.
    /// </summary>
    public void StartPosition()
    {
        color = ColorManager.instance.AssignColor();
        pseudo.GetComponent<TextMesh>().color = ColorManager.instance.GetScoreColor(color);
        this.GetComponent<SpriteRenderer>().sprite = ColorManager.instance.GetPlayerSpriteByColor(color);
        GetComponent<SpriteRenderer>().enabled = false;
        pseudo.SetActive(false);
        died = false;
        currentDirection = Common.DIRECTION_TOP;

        Cell cell = CellManager.GetInstance().GetCell(startCurrentCellId);
        nextCell = cell;
        // Keeps the current z; CreateBase then moves the object again, with z 0, to each spot it
        // tries.
        transform.position = new Vector3(cell.x, cell.y, transform.position.z);
        currentCellId = cell.id;
        CreateBase();
        if(avatar!=string.Empty){
            RuntimeAnimatorController controller = AvatarController.instance.GetAnimator(avatar).runtimeAnimatorController;
            // When an avatar is set an Animator is added here, and Update feeds currentDirection
            // into its integer parameter of the same name.
            Animator anim = gameObject.AddComponent<Animator>();
            anim.runtimeAnimatorController = controller;
        }

        if (isPlayer)
        {
            Camera.main.GetComponent<FollowPlayer>().SetTarget(this.transform);
            // AdaptCamera sizes the view from the base just captured.
            AdaptCamera();
            GameManager.instance.UpdateScore();
            GameManager.instance.UpdatePlayerScore();

            playBornAnimation();
        }

    }

    /// <summary>
    /// Freezes the object and shows a birth animation as a child for 0.5 s;
    /// launchPlayerMoveAfterBornAnim then shows the sprite, removes the animation and starts moving
    /// upward. Respawn reuses this sequence.
    /// </summary>
    public void playBornAnimation()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        // DIRECTION_STOP is below DIRECTION_TOP, so Update leaves the player frozen until the
        // coroutine sets it to DIRECTION_TOP.
        currentDirection = Common.DIRECTION_STOP;//disable player (joystick control it)
        if (avatar != string.Empty){
            bornAnimation = Instantiate(AvatarController.instance.GetBornAnimation(avatar), Vector3.zero, Quaternion.identity);
        } else {
            bornAnimation = Instantiate(bornAnimationPrefab, Vector3.zero, Quaternion.identity);
            // Without an avatar the stock prefab is tinted by swapping its first child
            // SpriteRenderer's sprite for the one matching this color.
            bornAnimation.GetComponentsInChildren<SpriteRenderer>()[0].sprite = ColorManager.instance.GetPlayerSpriteByColor(color);
        }
        bornAnimation.transform.SetParent(this.transform);
        // Parented at the local origin so the animation follows the object.
        bornAnimation.transform.localPosition = new Vector3(0,0,-2);
        StartCoroutine(launchPlayerMoveAfterBornAnim());
    }

    IEnumerator launchPlayerMoveAfterBornAnim()
    {
        yield return new WaitForSeconds(0.5f);
        GetComponent<SpriteRenderer>().enabled = true;
        Destroy(bornAnimation);
        // Setting TOP is what unfreezes Update, since any value below TOP counts as stopped.
        currentDirection = Common.DIRECTION_TOP;
    }


    /// <summary>
    /// Returns true only if every cell in the area around startCell exists and has owner 0,
    /// stopping at the first missing or owned cell; an empty area gives true.
    /// </summary>
    public bool CheckBasePlacement(int startCell, int distance)
    {
        List<int> _cells = CellManager.GetInstance().GetCellsInArea(startCell, distance);
        foreach (int _cellId in _cells)
        {
            Cell _cell = CellManager.GetInstance().GetCell(_cellId);
            if (_cell == null || _cell.owner!=0) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Picks a free spot and captures the starting territory. The human always needs fully unowned
    /// cells; a bot in a new game may overlap owned cells but must avoid the human's trail box, and
    /// can grow its base at random. Failure kills a bot at once and makes the human restart the map
    /// and try again.
    /// </summary>
    public void CreateBase()
    {
        // newGame is true on a fresh map; it relaxes the owner checks for bots and enables the
        // random area size and growth.
        bool needNewPlacement = GameManager.instance.newGame;
        bool baseCreated = false;
        int tryNb = 0;
        int tileMax = CellManager.instance.hCells * CellManager.instance.vCells;
        int capacity = 4;
        int squareSide = 1;
        if (needNewPlacement && !isPlayer) {
            // Bots in a new game get an area size of 1 to 6, since the integer Random.Range
            // excludes 7; otherwise the size is 1.
            squareSide = Random.Range(1, 7);
        }
        List<int> cellList = new List<int>();
        // Candidate ids must lie more than capacity rows of vCells from either end and have id %
        // vCells strictly between capacity and vCells - capacity. With vCells 50, hCells 40 and
        // capacity 4, ids from 201 to 1799 qualify when their remainder is 5 to 45.
        for (int cellId = 0; cellId < tileMax; cellId++) {
            if (cellId > CellManager.instance.vCells * capacity
                && cellId < (CellManager.instance.hCells * CellManager.instance.vCells) - (CellManager.instance.vCells * capacity)
                && cellId % CellManager.instance.vCells > capacity
                && cellId % CellManager.instance.vCells < CellManager.instance.vCells - capacity) {

                bool addId = true;

                Cell test = CellManager.GetInstance().GetCell(cellId);
                // Cells that are already owned or already carry a trail never become candidates.
                if (test == null || test.owner > 0 || test.playerId > 0)
                {
                    addId = false;
                }
                
                if (addId) {
                    cellList.Add(cellId);
                }
            }
        }

        // Bots get two attempts and the human twenty; the same candidate can be drawn more than
        // once.
        int maxNbTry = 2;
        if (isPlayer) {
            maxNbTry = 20;
        }
        while (cellList.Count > 0 && baseCreated == false && tryNb < maxNbTry) {
            startCurrentCellId = cellList[Random.Range(0, cellList.Count)];
            tryNb++;
            List<Cell> testCell = new List<Cell>();

            // The object moves to each candidate as it is tried, so after a failed search it
            // stands on the last one drawn.
            currentCellId = startCurrentCellId;
            Cell cell = CellManager.GetInstance().GetCell(startCurrentCellId);
            if (cell == null) continue;
            nextCell = cell;
            transform.position = new Vector3(cell.x, cell.y, 0);
            // Cells of the prospective base; each one must pass the owner and surrounding-area
            // checks below.
            List<int> cells = CellManager.GetInstance().GetCellsInArea(startCurrentCellId, squareSide);

            foreach (int _cellId in cells) {
                testCell.Add(CellManager.GetInstance().GetCell(_cellId));
            }

            baseCreated = true;

            int capacitySiege = 2;

            foreach (Cell cell2test in testCell) {
                // The owner test rejects only for the human or outside a new game; a bot in a new
                // game may build over owned cells.
                if (cell2test == null || cell2test.owner != 0) {
                    if (!needNewPlacement || isPlayer) {
                        baseCreated = false;
                        break;
                    }
                }

                // Each base cell also checks the area of distance 2 around it, so a strict
                // placement keeps a margin from other territory.
                List<int> ringIds = CellManager.GetInstance().GetCellsInArea(cell2test.id, capacitySiege);

                foreach (int ringId in ringIds) {
                    Cell cell2Check = CellManager.instance.GetCell(ringId);
                    if (cell2Check == null || cell2Check.owner != 0) {
                        if (!needNewPlacement || isPlayer)
                        {
                            baseCreated = false;
                            // This break leaves only the inner loop; the outer loop goes on with
                            // baseCreated already false, and no later cell can set it back to
                            // true.
                            break;
                        }
                    }
                        
                    // If it is a bot, check if the cell is not in the exclusion zone of the player
                    if (!isPlayer && CellManager.instance.mainPlayer != null) {
                        Player playerScript = CellManager.instance.mainPlayer.GetComponent<Player>();
                        // An all-zero box means the human has no trail, so only the zone test is
                        // skipped for this cell.
                        if (playerScript.exclusionZoneDownRight.x == 0 
                        && playerScript.exclusionZoneDownRight.y == 0 
                        && playerScript.exclusionZoneTopLeft.x == 0 
                        && playerScript.exclusionZoneTopLeft.y == 0)
                        {
                            // The exclusion zone is not defined yet
                            continue;
                        }
                        // Expand the exlusion zone to have some space
                        int extraZone = 10;
                        // The box is widened by extraZone on every side; y grows upward here, so
                        // the top edge gains and the bottom edge loses. A trail box from x 20 to
                        // 30 and y 35 to 40 becomes x 10 to 40 and y 25 to 50, and a surrounding
                        // cell inside it rejects the spot.
                        CellCoord singleCell = CellManager.instance.ConvertIDToCellCoord(ringId);
                        CellCoord playerExclusionTopLeft = playerScript.exclusionZoneTopLeft;
                        playerExclusionTopLeft.x = playerExclusionTopLeft.x - extraZone;
                        playerExclusionTopLeft.y = playerExclusionTopLeft.y + extraZone;

                        CellCoord playerExclusionDownRight = playerScript.exclusionZoneDownRight;
                        playerExclusionDownRight.x = playerExclusionDownRight.x + extraZone;
                        playerExclusionDownRight.y = playerExclusionDownRight.y - extraZone;

                        if (singleCell.x >= playerExclusionTopLeft.x && singleCell.x <= playerExclusionDownRight.x 
                            && singleCell.y <= playerExclusionTopLeft.y && singleCell.y >= playerExclusionDownRight.y)
                        {
                            baseCreated = false;
                            break;
                        }
                    }
                    
                } //foreach (int ringId in ringIds)

            } //foreach (Cell cell2test in testCell)
            // A base area with fewer than nine cells is rejected even if every check passed.
            if (testCell.Count < 9) {
                baseCreated = false;
            }
            
            if (baseCreated) {
                foreach (Cell cell2test in testCell) {
                    // Capture hands the cell to playerId with this color; score starts as the size
                    // of the base.
                    cell2test.Capture(playerId, color);
                    ownedCells.Add(cell2test);
                }
                score = ownedCells.Count;
            }
        } // while (cellList.Count > 0 && baseCreated == false && tryNb < maxNbTry) {
        
        if (baseCreated && needNewPlacement && !isPlayer) {
            // The loop walks a copy because cells captured while growing are appended to
            // ownedCells.
            Cell[] cells2expand = ownedCells.ToArray();
            foreach (Cell cell2expand in cells2expand) {
                // Check the 4 directions
                int[] directionList = {Common.DIRECTION_TOP, Common.DIRECTION_LEFT, Common.DIRECTION_RIGHT, Common.DIRECTION_DOWN};
                bool foundDirEmpty = false;
                foreach(int i in directionList){
                    Cell test = CellManager.instance.GetNextCell(i, cell2expand.id);
                    // Growth is possible only next to a tile whose Tile component is not captured,
                    // in any of the four directions.
                    if(test != null && !test.prefabInstance.GetComponent<Tile>().captured){
                        foundDirEmpty = true;
                        break;
                    }
                }
                // Random.Range(0, 3) yields 0, 1 or 2, so each eligible cell grows with
                // probability one in three, by an area of width 1 or 2.
                if (foundDirEmpty && Random.Range(0, 3) == 2) {
                    int width = Random.Range(1, 3);

                    List<int> cells = CellManager.instance.GetCellsInArea(cell2expand.id, width);
                    foreach (int _cellId in cells) {
                        Cell _cell = CellManager.instance.GetCell(_cellId);
                        _cell.Capture(playerId, color);
                        ownedCells.Add(_cell);
                    }
                    score = ownedCells.Count;
                }
            }
        }

        if (baseCreated) {
            pseudo.SetActive(true);
            this.GetComponent<SpriteRenderer>().enabled = true;
            // Corners and bottom borders are assigned once all captures, growth included, are
            // done.
            foreach (Cell _cell in ownedCells) {
                _cell.AssignCorner();
                _cell.AssignBottomborder();
            }
            if (isPlayer) {
                // A successful human placement ends the new-game phase, so later bot placements
                // use the strict rules.
                GameManager.instance.newGame = false;
            }
        }

        if (!baseCreated && !isPlayer) {
            // A bot that found no spot dies with no replacement and no explosion.
            Die(false, false);
        }
        if (!baseCreated && isPlayer) {
            // The human retries on a freshly restarted map, and the call repeats until a base is
            // made.
            GameManager.instance.newGame = true;
            GameManager.instance.RestartMap();
            CreateBase();
        }
    }

    /// <summary>
    /// Turns a swipe into a direction in gesture mode. The move must reach 20 on either axis, the
    /// larger axis wins, and a reversal of the current direction is ignored. A delta of (-35, 10)
    /// gives LEFT unless the object is heading RIGHT; (25, 25) satisfies no strict comparison and
    /// changes nothing.
    /// </summary>
    public void OnFingerDrag(LeanFinger finger) {
        if (GameManager.instance.GetControl() == Common.PlayerInputType.GESTURE) {
            Vector2 delta = finger.SwipeDelta;
            if (Mathf.Abs(delta.x) >= 20 || Mathf.Abs(delta.y) >= 20) {
                if (delta.x < -Mathf.Abs(delta.y)
                    && currentDirection != Common.DIRECTION_RIGHT
                    ) {
                    currentDirection = Common.DIRECTION_LEFT;
                }
                if (delta.x > Mathf.Abs(delta.y)
                    && currentDirection != Common.DIRECTION_LEFT
                    ) {
                    currentDirection = Common.DIRECTION_RIGHT;
                }
                if (delta.y < -Mathf.Abs(delta.x)
                    && currentDirection != Common.DIRECTION_TOP
                    ) {
                    currentDirection = Common.DIRECTION_DOWN;
                }
                if (delta.y > Mathf.Abs(delta.x)
                    && currentDirection != Common.DIRECTION_DOWN
                    ) {
                    currentDirection = Common.DIRECTION_TOP;
                }
            }
        }
    }

    void Update()
    {
        if (died)
        {
            return;
        }

        

        // Arrow keys, unlike swipes, can reverse the direction at once.
        if (isPlayer && Input.GetKeyDown(KeyCode.RightArrow))
        {
            currentDirection = Common.DIRECTION_RIGHT;
        }
        if (isPlayer && Input.GetKeyDown(KeyCode.LeftArrow))
        {
            currentDirection = Common.DIRECTION_LEFT;
        }
        if (isPlayer && Input.GetKeyDown(KeyCode.DownArrow))
        {
            currentDirection = Common.DIRECTION_DOWN;
        }
        if (isPlayer && Input.GetKeyDown(KeyCode.UpArrow))
        {
            currentDirection = Common.DIRECTION_TOP;
        }
        // Space toggles between stopped and moving up.
        if (isPlayer && Input.GetKeyDown(KeyCode.Space))
        {
            if (currentDirection == Common.DIRECTION_STOP)
            {
                currentDirection = Common.DIRECTION_TOP;
            }
            else
            {
                currentDirection = Common.DIRECTION_STOP;
            }
        }

        // Values below DIRECTION_TOP, meaning stopped, also during the birth animation, freeze
        // movement. Bots still get to choose a direction so that they can leave the stop state.
        if (currentDirection < Common.DIRECTION_TOP)
        {
            if (!isPlayer) {
                BotChooseDir();
            }
            return;
        }


        // When an Animator is present it receives the direction every frame.
        Animator animator = GetComponent<Animator>();
        if(animator != null){
            animator.SetInteger("currentDirection", currentDirection);
        }


        // The target uses z 0, so for a bot the full-vector comparison holds only when the
        // transform's z is also 0, as CreateBase sets it; Unity's Vector3 equality allows a tiny
        // tolerance.
        Vector3 targetPos = new Vector3(nextCell.x, nextCell.y, 0);
        if (this.transform.position == targetPos && !isPlayer)
        {
            BotChooseDir();
        }

        

        //On a atteint la case de destination et on peut en choisir une nouvelle.
        if (this.transform.position.y == targetPos.y)
        {

            // Arrival compares y and x exactly; this works because MoveTowards returns the target
            // itself once it is within one step.
            if (this.transform.position.x == targetPos.x)
            {


                //add current position to tailList (we need to know wich block our tail take)

                if (nextCell.playerId != 0)//Hit a tail or a base
                {
                    //If enemy cell
                    if (!nextCell.captured || nextCell.playerId != nextCell.owner)
                    {
                        // A nonzero trail id on the reached cell is a hit unless the cell is
                        // captured and its trail id equals its owner. Entering one's own trail
                        // counts no kill but still goes on to the lookup by that id.
                        if (nextCell.playerId != playerId)
                        {
                            kill++;
                        }
                        Player other = GameManager.instance.GetPlayerById(nextCell.playerId);
                        if (other != null)
                        {
                            if (other.died == false) {
                                this.stoppedBurning = false;
                                // Only a living owner is burned; BurnTail itself ignores the call
                                // while a burn is already running.
                                other.BurnTail(nextCell.id);
                            }
                        }
                    }
                }

                // The segment is laid on the cell just reached before the next cell is chosen, so
                // it records the direction the object leaves with; on its own territory addTail
                // closes the path instead.
                addTail();

                //on calcul la prochaine case de destination : si on ne peut pas on stop
                Cell newNextCell = CellManager.GetInstance().GetNextCell(currentDirection, currentCellId);

                // GetNextCell returning null means the grid ends in that direction, and leaving
                // the grid is fatal.
                if (newNextCell == null)
                {
                    currentDirection = Common.DIRECTION_STOP;
                    if (!died)
                    {
                        Die();
                    }
                    return;
                }

                if (newNextCell != null)
                {
                    nextCell = newNextCell;
                    currentCellId = nextCell.id;
                }



            }

        }
    }

    void FixedUpdate()
    {
        // Keeps the current z while sliding toward nextCell; Time.deltaTime inside FixedUpdate is
        // the fixed step, so speed is per second.
        Vector3 position = new Vector3(nextCell.x, nextCell.y, this.transform.position.z);
        this.transform.position = Vector3.MoveTowards(this.transform.position, position, speed * Time.deltaTime);
    }

    private void BotChooseDir()
    {
        // Bots keep their steering logic in the IA component on the same object.
        this.GetComponent<IA>().BotChooseDir();
    }

    /// <summary>
    /// Called on each arrival. On its own captured territory it closes the trail, if any, and lays
    /// nothing; elsewhere it marks the cell with playerId and spawns a pooled segment whose sprite,
    /// rotation and relative directions depend on the heading and the previous segment.
    /// </summary>
    public void addTail()
    {
        Cell ownCell = nextCell;
        // Reads the grid entry by id; a cell owned and captured by this object counts as home
        // ground.
        if (CellManager.GetInstance().cellsList[ownCell.id].owner == playerId && CellManager.GetInstance().cellsList[ownCell.id].captured == true) {
            if (tailGoList.Count > 0) {
                closePath();
            }
            return;
        }

        if (ownCell != null)
        {
            GameObject circleTile;
            
            ownCell.position = new Vector3(ownCell.position.x, ownCell.position.y, 1.0f);
            // This id is what other objects hit in Update and what cleanTail and the burn clear.
            CellManager.GetInstance().cellsList[ownCell.id].playerId = playerId;

                circleTile = SimplePool.Spawn(tailPrefab, new Vector3(ownCell.position.x, ownCell.position.y, -2.0f), Quaternion.identity);

            // Each segment is parented under the scene object named TailContainer, looked up by
            // name on every call.
            circleTile.transform.parent = GameObject.Find("TailContainer").transform;
            
            //Add direction
            SpriteRenderer renderer = circleTile.GetComponent<SpriteRenderer>();
            Color tileColor = new Color(color.r, color.g, color.b, 0.5f);
            renderer.color = tileColor;
            // Sorting order hCells*vCells*2+1; a 60 by 40 map gives 4801, still below the name
            // label's 32000.
            renderer.sortingOrder = CellManager.instance.hCells * CellManager.instance.vCells * 2 + 1;

            

            bool isTurn = false;
            renderer.sprite = tailSprite;
            if(avatar!=string.Empty){
                renderer.sprite = AvatarController.instance.GetTail(avatar);
                renderer.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0.5f);
            }
            if (tailGoList.Count > 0)
            {
                //if we just turn, we need to change the orientation
                int previousTailDirect = tailGoList[tailGoList.Count - 1].GetComponent<Trail>().currentDir;
                // A change from the previous segment's heading means this cell is a corner and
                // gets the turn sprite.
                if (previousTailDirect != currentDirection)
                {
                    renderer.sprite = turnTail;
                    // The rotation depends on the pair of headings: TOP then RIGHT, or LEFT then
                    // DOWN, keeps 0 degrees; RIGHT then DOWN or TOP then LEFT uses 270; DOWN then
                    // LEFT or RIGHT then TOP uses 180; DOWN then RIGHT or LEFT then TOP uses 90. A
                    // reversal matches none and keeps the rotation given at spawn.
                    if (previousTailDirect == Common.DIRECTION_TOP && currentDirection == Common.DIRECTION_RIGHT ||
                        previousTailDirect == Common.DIRECTION_LEFT && currentDirection == Common.DIRECTION_DOWN)
                    {
                        circleTile.transform.rotation = Quaternion.Euler(0, 0, 0);
                    }
                    else if (previousTailDirect == Common.DIRECTION_RIGHT && currentDirection == Common.DIRECTION_DOWN ||
                            previousTailDirect == Common.DIRECTION_TOP && currentDirection == Common.DIRECTION_LEFT)
                    {
                        circleTile.transform.rotation = Quaternion.Euler(0, 0, 270);
                    }
                    else if (previousTailDirect == Common.DIRECTION_DOWN && currentDirection == Common.DIRECTION_LEFT ||
                            previousTailDirect == Common.DIRECTION_RIGHT && currentDirection == Common.DIRECTION_TOP)
                    {
                        circleTile.transform.rotation = Quaternion.Euler(0, 0, 180);
                    }
                    else if (previousTailDirect == Common.DIRECTION_DOWN && currentDirection == Common.DIRECTION_RIGHT ||
                            previousTailDirect == Common.DIRECTION_LEFT && currentDirection == Common.DIRECTION_TOP)
                    {
                        circleTile.transform.rotation = Quaternion.Euler(0, 0, 90);
                    }
                    Color darkColor = ColorManager.instance.GetDarkColor(color);
                    Color turnColor = new Color(darkColor.r, darkColor.g, darkColor.b, 0.5f);
                    renderer.color = turnColor;
                    isTurn = true;
                    if(avatar!=string.Empty){
                        renderer.sprite = AvatarController.instance.GetTailTurn(avatar);
                        renderer.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0.5f);
                    }
                }
                else
                {
                    // Straight segments are drawn horizontal, so vertical runs are turned 90
                    // degrees.
                    if (currentDirection == Common.DIRECTION_TOP || currentDirection == Common.DIRECTION_DOWN)
                    {
                        circleTile.transform.rotation = Quaternion.Euler(0, 0, 90);
                    }
                }
            }
            // currentCellId equals the cell just reached here; on another object's captured
            // territory that cell gets PushCell, which cleanTail undoes with PullCell.
            Cell currentCell = CellManager.instance.GetCell(currentCellId);
            if(currentCell != null && currentCell.owner != playerId && currentCell.captured) {
                currentCell.PushCell();
            }
            
            Trail trail = circleTile.GetComponent<Trail>();
            trail.owner = playerId;
            trail.playerOwner = this;
            trail.currentCellId = ownCell.id;
            trail.isTurn = isTurn;
            trail.currentDir = currentDirection;

            // The relative fields map forward, right, back and left onto grid directions for this
            // heading; heading RIGHT, the relative right is DOWN and the relative left is TOP.
            // closePath looks at the relative right and left cells.
            if (currentDirection == Common.DIRECTION_TOP)//TOP
            {
                trail.relativeTop = Common.DIRECTION_TOP;
                trail.relativeRight = Common.DIRECTION_RIGHT;
                trail.relativeDown = Common.DIRECTION_DOWN;
                trail.relativeLeft = Common.DIRECTION_LEFT;
            }
            if (currentDirection == Common.DIRECTION_RIGHT)//RIGHT
            {
                trail.relativeTop = Common.DIRECTION_RIGHT;
                trail.relativeRight = Common.DIRECTION_DOWN;
                trail.relativeDown = Common.DIRECTION_LEFT;
                trail.relativeLeft = Common.DIRECTION_TOP;
            }

            if (currentDirection == Common.DIRECTION_DOWN)//DOWN
            {
                trail.relativeTop = Common.DIRECTION_DOWN;
                trail.relativeRight = Common.DIRECTION_LEFT;
                trail.relativeDown = Common.DIRECTION_TOP;
                trail.relativeLeft = Common.DIRECTION_RIGHT;
            }

            if (currentDirection == Common.DIRECTION_LEFT)//LEFT
            {
                trail.relativeTop = Common.DIRECTION_LEFT;
                trail.relativeRight = Common.DIRECTION_TOP;
                trail.relativeDown = Common.DIRECTION_RIGHT;
                trail.relativeLeft = Common.DIRECTION_DOWN;
            }

            tailGoList.Add(circleTile);
            

            // Only the human keeps a trail box, which bots consult when placing a base.
            if (isPlayer) {
                CellCoord newTailCell = CellManager.instance.ConvertIDToCellCoord(ownCell.id);
                //Set X and Y to non zero
                if (exclusionZoneTopLeft.x == 0)
                {
                    exclusionZoneTopLeft.x = 10000;
                }
                if (exclusionZoneDownRight.y == 0)
                {
                    exclusionZoneDownRight.y = 10000;
                }
                // Zero fields were replaced by 10000 so Min can shrink them, while the other two
                // start at 0 for Max. A first segment at (12, 7) gives TopLeft (12, 7) and
                // DownRight (12, 7); a second at (13, 9) gives TopLeft (12, 9) and DownRight (13,
                // 7).
                exclusionZoneTopLeft.x = Mathf.Min(exclusionZoneTopLeft.x, newTailCell.x);
                exclusionZoneTopLeft.y = Mathf.Max(exclusionZoneTopLeft.y, newTailCell.y);
                exclusionZoneDownRight.x = Mathf.Max(exclusionZoneDownRight.x, newTailCell.x);
                exclusionZoneDownRight.y = Mathf.Min(exclusionZoneDownRight.y, newTailCell.y);
            }
        }

    }

    /// <summary>
    /// Linear search returning the first segment on cellId, or null when there is none.
    /// </summary>
    public Trail GetTailAtCell(int cellId){
        foreach(GameObject gameObj in tailGoList){
            if(gameObj.GetComponent<Trail>().currentCellId == cellId){
                return gameObj.GetComponent<Trail>();
            }
        }
        return null;
    }

    /// <summary>
    /// Captures the area enclosed by the trail and removes it. It searches the segments for a
    /// direction toward the base with GetBaseDir, hands the first segment's cell and that direction
    /// to ScanForExitFromCell, then refreshes borders and corners of owned cells, the camera and
    /// the score, and clears the trail.
    /// </summary>
    public void closePath()
    {
        if (!isAlreadyBurning)
        {
            int baseDir = -1;
            bool anyCaptured = false;
            int index = 0;
            foreach (GameObject tail in tailGoList)
            {
                // The first segment always queries GetBaseDir. A later segment queries only when a
                // side cell lacks this player's trail id, and the first nonnegative answer ends
                // the search; a later -1 overwrites an earlier answer, so without success baseDir
                // holds the last value computed.
                if (index > 0)
                {
                    Cell cell2Right = CellManager.instance.GetNextCell(tail.GetComponent<Trail>().relativeRight, tail.GetComponent<Trail>().currentCellId);
                    Cell cell2Left = CellManager.instance.GetNextCell(tail.GetComponent<Trail>().relativeLeft, tail.GetComponent<Trail>().currentCellId);
                    if ( (cell2Right != null && cell2Right.playerId != playerId) ||
                        (cell2Left != null && cell2Left.playerId != playerId) )
                    {
                        // Try to find farther
                        baseDir = CellManager.instance.GetBaseDir(tail.GetComponent<Trail>(), playerId);
                        if (baseDir > -1) {
                            break;
                        }
                    }
                }
                else
                {
                    baseDir = CellManager.instance.GetBaseDir(tail.GetComponent<Trail>(), playerId);
                }
                index++;
            }
            GameObject firstTail = tailGoList[0];
            // Returns whether any cell was captured; the search starts from the oldest segment.
            anyCaptured = CellManager.instance.ScanForExitFromCell(CellManager.instance.GetCell(firstTail.GetComponent<Trail>().currentCellId), playerId, color, baseDir);

            // Bottom borders are set for each owned cell before corners, in two separate passes,
            // and justCaptured is cleared in the second.
            foreach (Cell _cell in ownedCells) {
                _cell.AssignBottomborder();
            }
            foreach (Cell _cell in ownedCells) {
                _cell.justCaptured = false;
                _cell.AssignCorner();
            }
            if (anyCaptured && isPlayer) {
                // Only the human's camera zooms, and only when something was captured.
                AdaptCamera();
            }
            GameManager.instance.UpdateScore();
            // A burning trail is left to its burn, which ends in Die.
            cleanTail();
        }
    }
    /// <summary>
    /// Zoom grows by 0.01 per owned cell from 9, is capped at 12 and rounded down, so 150 cells
    /// give 10.5 and a size of 10, and 300 or more give 12; DOOrthoSize tweens to it over half a
    /// second.
    /// </summary>
    void AdaptCamera(){
        float increaseFactor = 0.01f;
        float minSize = 9;
        float maxSize = 12;
        float zoom = minSize + ownedCells.Count * increaseFactor;
        zoom = Mathf.Min(maxSize, zoom);
        zoom = Mathf.Floor(zoom);
        Camera.main.DOOrthoSize(zoom, 0.5f);
    }

    /// <summary>
    /// Returns each segment to the pool and resets the shared trail state.
    /// </summary>
    void cleanTail()
    {
        for (int i = 0; i < tailGoList.Count; i++)
        {
            if (tailGoList[i] != null)
            {
                // A cell's trail id is cleared only if it is still this object's, so another trail
                // laid on the same cell keeps its mark.
                if (CellManager.GetInstance().cellsList[tailGoList[i].GetComponent<Trail>().currentCellId].playerId == playerId)
                {
                    CellManager.GetInstance().cellsList[tailGoList[i].GetComponent<Trail>().currentCellId].playerId = 0;
                }
                Cell _cell = CellManager.GetInstance().GetCell(tailGoList[i].GetComponent<Trail>().currentCellId);
                // Undoes the PushCell done in addTail on another object's captured cell.
                if (_cell != null && _cell.captured && _cell.owner != playerId)
                {
                    _cell.PullCell();
                }

                SimplePool.Despawn(tailGoList[i]);
            }
        }
        if (isPlayer) {
            // Zeroing the box restores the no-trail state that CreateBase checks for bots.
            exclusionZoneDownRight.x = exclusionZoneDownRight.y = 0;
            exclusionZoneTopLeft.x = exclusionZoneTopLeft.y = 0;
        }
        tailGoList.Clear();
        tailhash.Clear();
        // Clearing the flag lets closePath and BurnTail work again; Die reaches here even in the
        // middle of a burn.
        isAlreadyBurning = false;
        
    }

    /// <summary>
    /// Starts burning this object's trail from the segment on cellId outward in both directions.
    /// </summary>
    void BurnTail(int cellId)
    {
        if (isAlreadyBurning)
        {
            return;
        }
        isAlreadyBurning = true;//Prevent multiple invaders tail hit
        int index = 0;
        tailhash = new Hashtable();
        for (int i=0; i< tailGoList.Count; i++)
        {
            // The last segment on cellId wins; if none matches, the burn starts from index 0.
            if (tailGoList[i].GetComponent<Trail>().currentCellId == cellId)
            {
                index = i;
            }
            // Snapshot of every segment by index, read later by BurnAfterReading.
            tailhash.Add(i, tailGoList[i]);
        }
        // Indices grow toward the newest segment: with five segments and a hit at 2, indices 2, 3
        // and 4 burn after 0, 0.01 and 0.02 s, and indices 1 and 0 after 0 and 0.01 s.
        BurnTailRecursive(index, Common.DIRECTION_TOP);//Burn backward
        BurnTailRecursive(index - 1, Common.DIRECTION_DOWN);//Burn forward
    }

    /// <summary>
    /// Schedules one coroutine per segment, each 0.01 s later than the one before, walking up for
    /// DIRECTION_TOP and down otherwise; it recurses once per segment and stops outside the list
    /// bounds.
    /// </summary>
    void BurnTailRecursive(int index, int direction, float delay = 0)
    {
        if (index < tailGoList.Count && index >= 0)
        {
            int nextIndex = 0;
            if (direction == Common.DIRECTION_TOP)
            {
                nextIndex = index + 1;
            } else
            {
                nextIndex = index - 1;
            }
            StartCoroutine(BurnAfterReading(index, delay));
            BurnTailRecursive(nextIndex, direction, delay + 0.01f);
        }
    }


    IEnumerator BurnAfterReading(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        // If cleanTail ran during the wait, tailhash is empty and nothing happens; a destroyed
        // segment also compares equal to null in Unity.
        if (tailhash.ContainsKey(index))
        {
            GameObject tail = (GameObject)tailhash[index];
            if (tail != null)
            {

                SpriteRenderer sprite = tail.GetComponent<SpriteRenderer>();
                Color darkColor = ColorManager.instance.GetDarkColor(color);
                Color burnColor = new Color(darkColor.r, darkColor.g, darkColor.b, 0.7f);
                // The segment is darkened, then faded to zero alpha in 0.01 s by DOTween.
                sprite.color = burnColor;

                var destColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.0f);
                DOTween.To(() => sprite.color, pcolor => sprite.color = pcolor, destColor, 0.01f).OnComplete(() =>
                {
                    // When the fade completes, the cell's trail mark is cleared if it is still
                    // this object's, and the segment leaves both collections.
                    if (CellManager.GetInstance().cellsList[tail.GetComponent<Trail>().currentCellId].playerId == playerId)
                    {
                        CellManager.GetInstance().cellsList[tail.GetComponent<Trail>().currentCellId].playerId = 0;
                    }

                    tailhash.Remove(index);
                    tailGoList.Remove(tail);

                    // The last segment to go ends the burn and kills this object, unless
                    // stoppedBurning is set.
                    if (tailhash.Count <= 0 && !stoppedBurning)
                    {
                        isAlreadyBurning = false;
                        Die();
                    }
                });
            }
        }
    }

    public void Die(bool respawn = true, bool anim = true)
    {
        // Only the human guards against a second death; bots are destroyed by ProceedToDeath.
        if (isPlayer && died)
        {
            return;
        }

        // The trail is cleared before anything else, which also ends a running burn.
        cleanTail();

        died = true;

        // With an extra life, RETRY mode plays the explosion and then respawns, and any other mode
        // shows the game-over screen after the explosion; in both cases owned cells are kept and
        // ProceedToDeath is not called.
        if (GameManager.instance.rewardedVideoMode == Common.RewardedVideoMode.RETRY)
        {
            if (isPlayer && GameManager.instance.extralife)
            {
                StartCoroutine(FireExplosionAndProceedToDeath(respawn, 1));
                return;
            }
        }
        else
        {
            if (isPlayer && GameManager.instance.extralife)
            {
                StartCoroutine(FireExplosionAndProceedToDeath(respawn, 2));
                return;
            }
        }
        // Without an extra life, anim chooses between a death delayed by the explosion and an
        // immediate one; CreateBase uses the immediate one.
        if (anim)
        {
            StartCoroutine(FireExplosionAndProceedToDeath(respawn));
        }
        else
        {
            ProceedToDeath(respawn);
        }
    }


    /// <summary>
    /// respawnMode 1 waits 70% of the explosion, 0.91 s, shows the extra life and respawns after
    /// another second; mode 2 shows the game-over screen once the full 1.3 s has passed; any other
    /// value releases bot cells and then calls ProceedToDeath.
    /// </summary>
    IEnumerator FireExplosionAndProceedToDeath(bool IARespawn = true, int respawnMode = 0)
    {
        GameObject explosionPrefab = ColorManager.instance.GetPlayerExplosionByColor(color);
        // The explosion is a child of this object and is destroyed after explosionDuration; the
        // sprite is hidden at once.
        GameObject explosion = Instantiate(explosionPrefab, transform.position, Quaternion.identity, transform);
        Destroy(explosion, explosionDuration);
        GetComponent<SpriteRenderer>().enabled = false;

        if (respawnMode == 1)
        {
            yield return new WaitForSeconds(0.7f * explosionDuration);
            ShowExtraLife();
            yield return new WaitForSeconds(extraLifeAnimDuration);
            Respawn();            
        }
        else if (respawnMode == 2)
        {
            yield return new WaitForSeconds(explosionDuration);
            UIManager.instance.ShowGameOverScreen();
        }
        else
        {
            // A bot's land is released before the explosion delay, so the tiles clear while the
            // effect plays. The player's land is counted, then released, by ProceedToDeath.
            foreach (Cell cell in ownedCells.ToArray())
            {
                if (cell.owner == playerId && !isPlayer)
                {
                    cell.Release();
                }

            }
            // Clearing the list for bots leaves ProceedToDeath nothing to release.
            if (!isPlayer) ownedCells.Clear();
            yield return new WaitForSeconds(explosionDuration);
            ProceedToDeath(IARespawn);
        }

    }


    /// <summary>
    /// Places the animation as a child of the main camera at local (0, 0, 1), so it appears in
    /// front of the view wherever the player is, triggers Play and destroys it after
    /// extraLifeAnimDuration.
    /// </summary>
    void ShowExtraLife() {
        GameObject extraLifeAnimInstance = Instantiate(ExtraLifeAnim, Vector3.zero, Quaternion.identity, Camera.main.transform);
        extraLifeAnimInstance.transform.localPosition = new Vector3(0,0,1);
        extraLifeAnimInstance.GetComponent<Animator>().SetTrigger("Play");
        Destroy(extraLifeAnimInstance, extraLifeAnimDuration);
    }

    public void ProceedToDeath(bool respawn = true)
    {
        if (isPlayer) {
            // Cells lost to others are dropped first, so the final score counts only cells still
            // owned.
            foreach (Cell cell in ownedCells.ToArray())
            {
                if (cell.owner != playerId) {
                    ownedCells.Remove(cell);
                }
            }
            score = ownedCells.Count;
        }
        // Owned cells go back to neutral through Release.
        foreach (Cell cell in ownedCells.ToArray())
        {
            if (cell.owner == playerId)
            {
                cell.Release();
            }
        }
        ownedCells.Clear();
        GameManager.instance.UpdatePlayerScore();
        GameManager.instance.RemovePlayer(this.gameObject.GetComponent<Player>(), color);
        
        if (!isPlayer)
        {
            // Unity defers Destroy to the end of the frame, so the replacement bot is still
            // spawned.
            Destroy(this.gameObject);
            if (respawn)
            {
                GameManager.instance.SpawnBots(1);
            }
        }
        else
        {
            // The human is not destroyed here: the trail list and direction are reset, and
            // DelayedDeath fades it out before ending the game.
            Log.instance.export();
            tailGoList = new List<GameObject>();
            tailLength = 3;
            currentDirection = Common.DIRECTION_STOP;
            StartCoroutine(DelayedDeath());
        }

    }

    /// <summary>
    /// Fades the sprite material to zero over one second, hides the name, then destroys the object
    /// and reports score and kills; GameEnd still runs because Destroy takes effect at the end of
    /// the frame.
    /// </summary>
    IEnumerator DelayedDeath(){
        GetComponent<SpriteRenderer>().material.DOFade(0, 1.0f);
        pseudo.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        Destroy(this.gameObject);
        GameManager.instance.GameEnd(score, kill);
    }

    /// <summary>
    /// Same extra-life sequence as respawn mode 1, without the explosion; as a coroutine it runs
    /// only through StartCoroutine.
    /// </summary>
    public IEnumerator ExtraLifeThenRespawn()
    {         
        ShowExtraLife();
        yield return new WaitForSeconds(extraLifeAnimDuration);
        Respawn();
    }

    /// <summary>
    /// Uses up the extra life, saves, and puts the human back on the base cell; owned cells were
    /// kept by Die, and the trail was already cleared.
    /// </summary>
    public void Respawn()
    {
        GameManager.instance.extralife = false;
        UIManager.instance.RefreshHearthState();
        GameManager.instance.SaveProgress();
        Cell cell = CellManager.instance.GetCell(startCurrentCellId);
        nextCell = cell;
        currentCellId = cell.id;
        // TOP is overwritten with STOP by playBornAnimation, which restores TOP after half a
        // second.
        currentDirection = Common.DIRECTION_TOP;
        transform.position = cell.position;
        GetComponent<SpriteRenderer>().enabled = true;
        died = false;
        playBornAnimation();
    }

}
