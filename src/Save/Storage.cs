/*
 * Keeps game snapshots as JSON files under Application.persistentDataPath and feeds the menu that
 * browses them. GameBase owns the master list, where entry 0 survives reloads; each entry pairs a
 * GameInfo file with a GameData file named by a saveTime stamp. GameShow copies the entries the
 * current mode allows, sorts them newest first and lets Browser scroll them; a chosen row maps
 * back through gid to GameBase. GameData.export gathers scene state into the Save classes and
 * import pushes it back; Storage.init must run before either.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace TCar.Save {
// --- Storage ----------------------------------------------------

	public class StorageBehaviour : MonoBehaviour {

		/// <summary>
		/// Set in Awake to the instance that woke last.
		/// </summary>
		public static StorageBehaviour o;

		// 0..

		public void Awake() {
			o = this;
		}
	}

	public static class Storage {

		/// <summary>
		/// Clears the master list and sizes the fixed-length save arrays from the scene's current
		/// controllers, so those controllers must already exist.
		/// </summary>
		public static void init() {
			GameBase.init();
			GameShow.init();
		}
	}

// --- GameShow ---------------------------------------------------
   
	[System.Serializable]
	public static class GameShow {


		/// <summary>
		/// Decides both which stored games are listed, through gamesGetMask, and what
		/// chosenGameAction does with the pick.
		/// </summary>
		public static Mode mode;
		public enum Mode {
			None,
			Start,
			Save,
			Load,
			Erase,
		}

		/// <summary>
		/// Shared by every menu mode; reload rebuilds games and resets the browser against it.
		/// </summary>
		public static Browser browser = new Browser();
		public static List<GameInfo> games = new List<GameInfo>();

		/// <summary>
		/// Scrolls a fractional position over GameShow.games: now is the shown position, next the
		/// target, first and last the index range, and gameID the row picked by chooseGame, with -1
		/// for no pick.
		/// </summary>
		public class Browser {
			public float now;
			public float next;
			public float first;
			public float last;       
			                               
			public int gameID = -1;    

			public bool reached = true;        
			public bool smooth = true;         


			public Browser() { }

			public void init() {
			}

			/// <summary>
			/// Every listed mode starts at position 0; with mode None the previous position stays.
			/// </summary>
			public void reset() {
				if( mode==Mode.Start ) set( 0 );
				if( mode==Mode.Save ) set( 0 );
				if( mode==Mode.Load ) set( 0 );
				if( mode==Mode.Erase ) set( 0 );
			}
			
			/// <summary>
			/// Clears any pick and then clamps both positions into the new range.
			/// </summary>
			void set( float pos ) {
				now = pos;
				next = pos;
				first = 0;
				gameID = -1;
				reached = true;
				resize();
			}           

			/// <summary>
			/// last follows the list length, so 5 games give last 4; any pick is dropped because
			/// rows may have shifted.
			/// </summary>
			public void resize() {
				last = games.Count - 1;
				now = Mathf.Clamp( now, first, last );
				next = Mathf.Clamp( next, first, last );
				gameID = -1;
			}

			/// <summary>
			/// Meant to run once per frame. Within 0.01 of the target it snaps to next; otherwise
			/// smooth mode eases with SmoothStep and the other mode moves a fixed step of
			/// getDeltaTime times 7.
			/// </summary>
			public void move() {

				reached = Mathf.Abs( next - now ) < 0.01f;
				if( reached ) {
					now = next;
				} else {
					if( smooth ) now = Mathf.SmoothStep( now, next, Timing.getDeltaTime() * 14 );
					if( !smooth ) now = Mathf.MoveTowards( now, next, Timing.getDeltaTime() * 7 );
				}
			}

			/// <summary>
			/// A positive smoothed steps one whole row in the sign of direction, clamped and
			/// rounded: from now 2.3 with direction 0.4 the target is round(3.3) = 3. Otherwise the
			/// target jumps to the last row, the first row, or stays where it is for zero.
			/// </summary>
			public void navigate( float direction, int smoothed ) {

				smooth = smoothed > 0;
				if( smooth ) {
					next = Mathf.Clamp( now + Mathf.Sign( direction ), first, last );
					next = Mathf.Round( next );
				}
				if( !smooth ) {
					if( direction>0 ) next = last;
					if( direction<0 ) next = first;
					if( direction==0 ) next = now;
				}
			}

			/// <summary>
			/// gameID is a row in GameShow.games; the result is that game's gid, the index into
			/// GameBase.games that loadGame and eraseGame expect, or -1 when the pick is outside
			/// the range.
			/// </summary>
			public int getGameIndex() {
				return ( gameID >= first && gameID <= last ) ? games[gameID].gid : -1 ;
			}

			/// <summary>
			/// Truncates the fractional position, so 2.9 reports row 2.
			/// </summary>
			public int getPosition() {
				return (int)Mathf.Clamp( now, 0, last );
			}
		}

		// 1..

		public static void init() {
			browser.init();
		}

		// 2..

		public static void set( Mode mode ) {
			GameShow.mode = mode;
		}

		/// <summary>
		/// Order matters: GameBase rebuilds its list from disk, then the filtered list is rebuilt,
		/// sorted and marked, and only then is the browser reset against its new length.
		/// </summary>
		public static void reload() {
			GameBase.reload();
			gamesCollect();
			gamesPrepare();
			browser.reset();
		}
		                           
		/// <summary>
		/// Start and Load both load the picked game and Erase deletes it; Save mode has no branch
		/// here, so it returns false. A success reloads the lists because gids and files have
		/// changed.
		/// </summary>
		public static bool chosenGameAction() {
			bool taken = false;

			int gid = browser.getGameIndex();
			if( mode == Mode.Start ) taken = GameBase.loadGame( gid );
			if( mode == Mode.Load ) taken = GameBase.loadGame( gid );
			if( mode == Mode.Erase ) taken = GameBase.eraseGame( gid );

			if( taken ) reload();   

			return taken;
		}   

		// 3..

		public static void chooseGame( int gameID ) {
			// Stores a row of GameShow.games, not a gid; getGameIndex does the mapping.
			browser.gameID = gameID;
		}          

		// 10..

		static void gamesCollect() {   

			games.Clear(); 
			// A game is kept when its type's integer value shares a bit with the mode's mask; mode
			// None gives mask 0 and an empty list.
			int mask = gamesGetMask();
			foreach( GameInfo game in GameBase.games ) {
				if( ( (int)game.type & mask ) > 0 ) {
					games.Add( game );
				}
			}  
		}      

		static void gamesPrepare() {           
			// In Start mode the first row is left out of sorting and marking and keeps its place.
			int ofs = mode == Mode.Start ? 1 : 0 ;
			gamesPreSort( ofs, -1 );
			gamesPreMark( ofs );
		}

		/// <summary>
		/// Load, Save, Start and Erase each map to a fixed mask; any other mode yields 0.
		/// </summary>
		static int gamesGetMask() {
			int mask = 0;
			if( mode==Mode.Load ) mask = 6;
			if( mode==Mode.Save ) mask = 14;
			if( mode==Mode.Start ) mask = 7;
			if( mode==Mode.Erase ) mask = 14;
			return mask;  
		}

		/// <summary>
		/// Bubble sort from index ofs. With dir -1 a pair swaps when the left saveTime is smaller,
		/// giving newest first: times 5, 9, 7 become 9, 5, 7 and then 9, 7, 5. A positive dir sorts
		/// oldest first.
		/// </summary>
		static void gamesPreSort( int ofs, int dir ) {
				int lim = games.Count - 1;
				int f = dir < 0 ? 0 : 1 ;
				int s = dir < 0 ? 1 : 0 ;   
				GameInfo[] pair = new GameInfo[2];
				for( int n = ofs ; n < lim ; n++ ) {
					for( int k = ofs ; k < lim ; k++ ) {   
						pair[0] = games[k];
						pair[1] = games[k+1];
						if( pair[f].saveTime < pair[s].saveTime ) {
							games[k] = pair[1];
							games[k+1] = pair[0];
						}
					}
				}  
		}

		static void gamesPreMark( int ofs ) { 

			// Only the row at ofs, and only when it is Saved or Fresh, gets prev set; every later
			// row has it cleared.
			for( int k = ofs ; k < games.Count ; k++ ) { 
				GameInfo game = games[k];          
				game.prev = (k==ofs) && ((game.type==GameType.Saved) | (game.type==GameType.Fresh) );
			}
		}
	}     

// --- GameBase ------------------------------------------------------

 	public static class GameBase {

		/// <summary>
		/// The value 1 makes addGameList pad a nearly empty list with seven generated saves.
		/// </summary>
		public static int test = 0;

		/// <summary>
		/// Master list; after restoreGameIDs each entry's gid equals its index, which getFilePath
		/// relies on to find the saveTime stamp.
		/// </summary>
		public static List<GameInfo> games = new List<GameInfo>();
		/// <summary>
		/// gdata is the working snapshot that files are read into and written from; gdata0 holds
		/// the state exported when the new-game entry was created.
		/// </summary>
		public static GameData gdata = new GameData();  
		public static GameData gdata0 = new GameData();  

		/// <summary>
		/// Last JSON text and file path used by the file methods, overwritten by every call.
		/// </summary>
		public static string json;
		public static string path;

		// 0..

		public static void init() {
			games.Clear();
			gdata.init();   
			gdata0.init();
		}
		   
		// 1..

		public static void reload() {
			// Keeps entry 0 and drops the rest, or creates the new-game entry on the first call,
			// then appends every valid file from disk.
			addGameNew();                 
			addGameList();
		}

		static void addGameNew() {
			if( games.Count > 0 ) {
				GameInfo game = games[0];
				games.Clear();
				games.Add( game );
			} else {
				appendGame( GameType.New );
			}
		}

		static bool appendGame( GameType type ) {

			// The entry takes gid = games.Count and is added before saving, because getFilePath
			// looks up games[gid]; gid 0 gives unstamped names. The info file is written, the
			// scene is exported into gdata (and gdata0 for New), then the data file is written. It
			// returns true only when both writes succeed.
			DateTime dtime = DateTime.Now;
			GameInfo info = new GameInfo( games.Count );
			games.Add( info );
			info.reset( type, dtime, 1 );
			info.havData = 1;                     
			bool saved = info.fileSave( 0 );
			gdata.export( type );       
			if( type == GameType.New ) gdata0.export( type );       
			saved &= info.fileSave( 1 );
			return saved;
		}

		static void addGameList() {
			addGamesByFiles();   
			// Padding happens only in test mode 1 and when disk files left fewer than two entries.
			if( games.Count < 2 && test==1 ) addGamesGenerated( 7 );  
		}

		static void addGamesByFiles() {
			// Each matching file is read into a fresh GameInfo. It is listed only when havInfo is
			// set and its version equals the running one, and then it gets the next free gid.
			string[] files = System.IO.Directory.GetFiles( Application.persistentDataPath, "game_*.json" );
			for( int k = 0 ; k < files.Length ; k++ ) {
				GameInfo info = new GameInfo( -1 );
				info.fileLoad( files[k] );
				if( info.infoOkay() ) {
					info.gid = games.Count;
					games.Add( info );
				}
			}
		}

		static void addGamesGenerated( int size ) {

			DateTime dtime = DateTime.Now;
			for( int k = 0 ; k < size ; k++ ) {
				// Generated saves are spaced 0.666 days apart going back in time and write only
				// their info file.
				GameInfo info = new GameInfo( -1, GameType.Saved, dtime.AddDays( -0.666f * k ) );
				info.gid = games.Count;
				games.Add( info );
				info.fileSave( 0 );   
			}
		}

		// 5..

		public static bool saveGameCurrent() {
			// Snapshots the running game as a Fresh entry at the end of the list, then renumbers
			// gids.
			bool saved = appendGame( GameType.Fresh );
			restoreGameIDs();
			return saved;
		}

		public static bool loadGame( int gid ) {
			// On the iWEB platform, entry 0 comes straight from the in-memory gdata0, not from
			// disk.
			if( gid == 0 && GameSetup.Basics.platform == Platform.iWEB ) {
				gdata0.import(); 
                return true;
			}

			GameInfo info = games[gid];
			int sid = info.gid;

			// Reading the info file overwrites this entry's serialized fields. Both flags and a
			// matching version are required before the data file is read into gdata and pushed
			// into the scene; the gid held before the read is put back.
			if( info.fileLoad( 0 ) && info.infoDataOkay() ) {
				info.gid = sid;  // save index 
				if( !info.fileLoad( 1 ) ) return false;
				gdata.import(); 
                return true;
			}
			return false;
		}

		public static bool eraseGame( int gid ) {

			GameInfo info = games[gid];
			// Files are deleted before RemoveAt because getFilePath finds the stamp through
			// games[gid]. On iWEB fileExists is always false, so nothing is erased and false is
			// returned.
			if( info.fileFound( 0 ) ) {
				if( info.fileFound( 1 ) ) info.fileDelete( 1 );
				info.fileDelete( 0 );
				games.RemoveAt( gid ); 
				restoreGameIDs();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps gid equal to list position; after an erase every later entry shifts down by one.
		/// </summary>
		static void restoreGameIDs() {
			for( int k = 0 ; k < games.Count ; k++ ) {
				games[k].gid = k; 
			}
		}
		                             
		// 10..

		public static bool saveObject( object obj, int gid ) {
			// Pretty-printed JSON; a write failure is logged and reported as false rather than
			// thrown.
			json  = JsonUtility.ToJson( obj, true );
			path  = getFilePath( obj, gid );
  
			try {
				System.IO.File.WriteAllText( path, json );  
			} catch( Exception ex ) {    
 				#pragma warning disable CS0618
				Debug.LogError( "File Save Error: " + ex.Message );
 				#pragma warning restore CS0618
				return false;
			}
			return true;
		}

		public static bool loadObject( object obj, int gid ) {
			path  = getFilePath( obj, gid );
			return loadObject( obj, path );
		}

		/// <summary>
		/// FromJsonOverwrite fills the existing object, so fields missing from the file keep their
		/// current values. A read failure returns false before obj is touched.
		/// </summary>
		public static bool loadObject( object obj, string path ) {
			try {
				json = System.IO.File.ReadAllText( path );
			} catch( Exception ex ) {  
 				#pragma warning disable CS0618
				Debug.LogError( "File Load Error: " + ex.Message );
 				#pragma warning restore CS0618
				return false;
			}
			JsonUtility.FromJsonOverwrite( json, obj );
			return true;
		}

		/// <summary>
		/// Deletion errors are only logged; the caller gets no result.
		/// </summary>
		public static void fileDelete( object obj, int gid ) {
			path  = getFilePath( obj, gid );
			try {
				System.IO.File.Delete( path );
			} catch( Exception ex ) {  
 				#pragma warning disable CS0618
				Debug.LogError( "File Delete Error: " + ex.Message );
 				#pragma warning restore CS0618
			}
		}

		public static bool fileExists( object obj, int gid ) {
			path  = getFilePath( obj, gid );
			// Always false on iWEB, without touching the file system.
			if( GameSetup.Basics.platform != Platform.iWEB ) return System.IO.File.Exists( path );
			return false;
		}

		/// <summary>
		/// Writes compact JSON as UTF-8 bytes, replacing any existing file; unlike saveObject,
		/// errors are not caught.
		/// </summary>
		public static void saveObjectBinary( object obj, int gid ) {
			path = getFilePath( obj, gid );
			System.IO.Stream stream = System.IO.File.Open( path, System.IO.FileMode.Create );
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes( JsonUtility.ToJson( obj ) );
			stream.Write( bytes, 0, bytes.Length );
			stream.Close();      
		}

		public static string getFilePath( object obj, int gid ) {  
			// gid 0 gives no stamp, so entry 0 uses game.json and gdata.json. Other gids take a
			// stamp from that entry's saveTime, so the info and data files of one save share it;
			// any other object type yields an empty path.
			string stamp = gid==0 ? string.Empty : SaveTime.toFileStamp( games[gid].saveTime ) ;
            if( obj is GameInfo ) return Application.persistentDataPath + "/game" + stamp + ".json";
            if( obj is GameData ) return Application.persistentDataPath + "/gdata" + stamp + ".json";
			return string.Empty;
		}
	}

// --- GameInfo ------------------------------------------------------
	
	[System.Serializable]
    public class GameInfo {

		/// <summary>
		/// NonSerialized fields, gid among them, are not written to the JSON; gid is the entry's
		/// list position at runtime.
		/// </summary>
		[NonSerialized]
		public bool prev;
		[NonSerialized]
		public DateTime dtime;


		[NonSerialized]
		public int gid = -1;
		/// <summary>
		/// fileSave sets these to 1 just before writing, so a file on disk records which parts were
		/// saved.
		/// </summary>
		[SerializeField]
		public int havInfo;
		[SerializeField]
		public int havData;

		[SerializeField]
		public GameType type;
		[SerializeField]
		public string typeText = string.Empty;

		/// <summary>
		/// Encoded from dtime by SaveTime.toLongTime; used for sorting and for the file name stamp.
		/// </summary>
		[SerializeField]
		public long saveTime;
		[SerializeField]
		public string bonText = string.Empty;
		/// <summary>
		/// Stamped with the running version in init; infoOkay and infoDataOkay reject files whose
		/// version differs.
		/// </summary>
		[SerializeField]
		public string version = string.Empty;

		

		public GameInfo( int index ) {
			init( index, GameType.None, DateTime.Now );
		}
		
		public GameInfo( int index, GameType type, DateTime dtime  ) {
			init( index, type, dtime );
		}

		void init( int index, GameType type, DateTime dtime ) {
			gid = index;
			reset( type, dtime, 0 );
			version = GameControl.o.version;
		}

		// 5..

		public void fileLoad( string path ) {
			GameBase.loadObject( this, path );
		}

		/// <summary>
		/// A data of 0 or below reads this info and 1 or above reads the shared GameBase.gdata,
		/// both through the path for this gid.
		/// </summary>
		public bool fileLoad( int data ) {
			if( data <= 0 ) return GameBase.loadObject( this, gid );
			if( data >= 1 ) return GameBase.loadObject( GameBase.gdata, gid );
			return false;
		}

		/// <summary>
		/// Saving data first tags the shared gdata with this gid.
		/// </summary>
		public bool fileSave( int data ) {
			if( data <= 0 ) {
				havInfo = 1;
				return GameBase.saveObject( this, gid ); 
			}
			if( data >= 1 ) {
				havData = 1;
				GameBase.gdata.gid = gid;
				return GameBase.saveObject( GameBase.gdata, gid );
			}
			return false;
		}

		public void fileDelete( int data ) {
			if( data <= 0 ) GameBase.fileDelete( this, gid );
			if( data >= 1 ) GameBase.fileDelete( GameBase.gdata, gid );
		}

		public bool fileFound( int data ) {
			if( data <= 0 ) return GameBase.fileExists( this, gid );
			if( data >= 1 ) return GameBase.fileExists( GameBase.gdata, gid );
			return false;
		}

		public bool infoOkay() {
			return ( havInfo > 0 & version == GameControl.o.version );
		}

		/// <summary>
		/// Needs both parts flagged, unlike infoOkay, which only checks the info flag and version.
		/// </summary>
		public bool infoDataOkay() {
			return ( havInfo > 0 & havData > 0 & version == GameControl.o.version );
		}

		// 10..

		public void reset( GameType gtype, DateTime dtime, int haveData ) {

			// havInfo is cleared so that only fileSave sets it again; saveTime and the label are
			// rebuilt from dtime.
			havInfo = 0;
			havData = haveData;

			type = gtype;
			typeText = gtype.ToString();

			this.dtime = dtime;
			saveTime = SaveTime.toLongTime( dtime );  
			
			resetLabel( dtime );
		}           
		
		void resetLabel( DateTime dtime ) {  

			// Each listed type gets its own label; GameType.None and any unlisted type leave it
			// empty.
			bonText = string.Empty;
			if( type == GameType.New ) bonText = "Start New Game";
			if( type == GameType.Saved ) bonText = "SaveGame " + SaveTime.toTimeStamp( dtime );
			if( type == GameType.Fresh ) bonText = "SaveGame " + SaveTime.toTimeStamp( dtime );
			if( type == GameType.Empty ) bonText = "Empty " + SaveTime.toTimeStamp( dtime );															
		}
	}

// --- GameData ---------------------------------------------------

	[System.Serializable]
	public class GameData {    
  
		/// <summary>
		/// Copied from the GameInfo gid by fileSave when the data file is written.
		/// </summary>
		public int gid = -1;
		public SaveCam saveCam = new SaveCam();           
		public SaveCars saveCars = new SaveCars();   
		public SaveSelects saveSelects = new SaveSelects();
		public SaveHomes saveHomes = new SaveHomes(); 
		public SaveScore saveScore = new SaveScore();
		public SaveCoinPool saveCoinPool = new SaveCoinPool();
		public SaveGoodPool saveGoodPool = new SaveGoodPool();
		public SaveCrowd saveCrowd = new SaveCrowd();
		public SavePopper savePopper = new SavePopper();
		public SaveDecors saveDecors = new SaveDecors();  
		public SaveScene saveScene = new SaveScene();  
		public SaveSmokes saveSmokes = new SaveSmokes();

		public GameData() {
			gid = -1;
		}

		/// <summary>
		/// Sizes the fixed arrays of cars, crowd, decor, scene objects and smoke pools from the
		/// current controllers. export walks these arrays, so init must run while the scene holds
		/// the same counts.
		/// </summary>
		public void init() {
			saveCars.init( CarsControl.o );
			saveCrowd.init( CrowdControl.o );
			saveDecors.init( SceneDecorator.o );
			saveScene.init( SceneControl.o );
			saveSmokes.init();
		}              

		public void export( GameType type ) {   

			// Pulls state out of the scene singletons into the nested save objects; import pushes
			// it back in the same order, and type is passed only to the camera export.
			saveCam.export( CameraControl.o, type );
			saveCars.export( CarsControl.o );
			saveSelects.export( CarMaster.selector ); 
			saveHomes.export( HomeMaster.hcons ); 				
			saveScore.export( Scoring.score );
			saveCoinPool.export( CoinPool.o );
			saveGoodPool.export( GoodPool.o );
			saveCrowd.export( CrowdControl.o );
			savePopper.export( BonPopper.o );
			saveDecors.export( SceneDecorator.o );
			saveScene.export( SceneControl.o );
			saveSmokes.export();
		}

		public void import() {

			CameraControl.o.import( saveCam );
			CarsControl.o.import( saveCars ); 
			CarMaster.import( saveSelects );
			HomeMaster.import( saveHomes );  
			Scoring.import( saveScore );
			CoinPool.o.import( saveCoinPool );
			GoodPool.o.import( saveGoodPool );
			CrowdControl.o.import( saveCrowd );
			BonPopper.o.import( savePopper );
			SceneDecorator.o.import( saveDecors ); 
			SceneControl.o.import( saveScene ); 
			Smokes.import( saveSmokes );
		}
	}

// --- SaveSelects ---------------------------------------------------

	[System.Serializable]
	public class SaveSelects {

		public SaveSeltor saveSeltor = new SaveSeltor();
		
		public SaveSelects() { }

		public void export( CarSelector seltor ) {
			saveSeltor.export( seltor );
		}
	}

// --- SaveAim ------------------------------------------------------------

	[System.Serializable]
	public class SaveAim {

		public CarAimPos pos;
		public CarAimPos pos0;
		public bool change;
		public bool enters;
		public bool leaves;

		public SaveAim() { }

		public void export( CarAim o ) {
			pos = o.pos;
			pos0 = o.pos0;
			change = o.change;
			enters = o.enters;
			leaves = o.leaves; 
		}
	}

// --- SaveSeltor ------------------------------------------------------------

	[System.Serializable]
	public class SaveSeltor {

		public int index;
		public int index0;
		public bool change;

		public SaveSeltor() { }

		public void export( CarSelector o ) {
			index  = o.index;
			index0 = o.index0;
			change = o.change;
		}
	}

// --- SaveCars -----------------------------------------------------------

	[System.Serializable]
	public class SaveCars {

		public int count;
		public SaveCar[] cars;

		public SaveCars() { }

		/// <summary>
		/// count is fixed here, and export walks only the first count cars of the controller.
		/// </summary>
		public void init( CarsControl gameCars ) {
			count = gameCars.cars.Count;
			cars = new SaveCar[ count ];
			for( int k = 0 ; k < count ; k++ ) {
				cars[k] = new SaveCar();
			}     
		}         
		
		public void export( CarsControl gameCars ) {
			for( int k = 0 ; k < count ; k++ ) {
				cars[k].export( gameCars.cars[k].cc );
			}
		}
	}

// --- SaveCar -------------------------------------------------------

	[System.Serializable]
	public class SaveCar {                     

		public int index;
		public string name;
		public bool taken;               
		public int broken;
		public int gismoID;

		public SaveStore store = new SaveStore();
		public SaveStats stats = new SaveStats();
		public SaveMotion motion = new SaveMotion();
		public SaveDevices devs = new SaveDevices();   
		public SaveDriving driving = new SaveDriving();
		public SaveGoal goal = new SaveGoal();                   
		public SaveBanner banner = new SaveBanner();
		public SaveTank tank = new SaveTank();
		public SaveHealth health = new SaveHealth();   
		public SaveCoMass cmass = new SaveCoMass();
		public SaveBodyKinex kinex = new SaveBodyKinex();
		  
		// 1..

		public SaveCar() { }

		// 2..

		public void export( CarControl cc ) {    
			index  = cc.index;                     
			name  = cc.gameObject.name;                     
   			taken = cc.taken;
			gismoID = cc.gismoID;
			kinex.export( cc.kinex );
			store.export( cc.store );
			stats.export( cc.stats );
			motion.export( cc.motion );
			devs.export( cc.devs );
			driving.export( cc.driving );
			goal.export( cc.goal );
			banner.export( cc.banner );
			tank.export( cc.tank );
			health.export( cc.health );
			cmass.export( cc.cmass );
		}
	}

// --- SaveHomes ------------------------------------------------------

	[System.Serializable]
	public class SaveHomes {
		
		public List<SaveHome> homes = new List<SaveHome>();

		public SaveHomes() { }

		/// <summary>
		/// Rebuilds the list on every export, so its length follows the current homes.
		/// </summary>
		public void export( List<HomeControl> hcons ) {
			homes.Clear();
			foreach( var home in hcons ) {
				homes.Add( new SaveHome( home ) );
			} 
		}  
	}

// --- SaveHome ------------------------------------------------------

	[System.Serializable]
	public class SaveHome {
		
		public int index;
		public int protectLevel;
		public int maintainPercent;
		public float sizeFactor;
		public float totalValue;

		public SaveHome( HomeControl o ) {
			index = o.oi.index;
			protectLevel = o.protectLevel;
			maintainPercent = o.maintainPercent;
			sizeFactor = o.sizeFactor;
			totalValue = o.totalValue;
		}
	}

// --- SaveScore ------------------------------------------------------

	[System.Serializable]
	public class SaveScore {

		public float scoreValue;

		public SaveScore() { }

		public void export( GameScore score ) {
			scoreValue = score.value;
		}
	}

// --- SaveCoinPool ---------------------------------------------------

	[System.Serializable]
	public class SaveCoinPool {

		public SaveCoins freeCoins = new SaveCoins(); 
		public SaveCoins usedCoins = new SaveCoins();

		public SaveCoinPool() { }

		public void export( CoinPool cp ) {
			freeCoins.export( cp.coins.free );
			usedCoins.export( cp.coins.used );
			}
	}

// --- SaveGoodPool ---------------------------------------------------

	[System.Serializable]
	public class SaveGoodPool {

		public SaveGoods freeGoods = new SaveGoods();
		public SaveGoods usedGoods = new SaveGoods();

		public SaveGoodPool() { }

		public void export( GoodPool gp ) {
			freeGoods.export( gp.goods.free );
			usedGoods.export( gp.goods.used );
		}
	}

// --- SaveCrowd ------------------------------------------------------

	[System.Serializable]
	public class SaveCrowd {

		public SaveGuy[] guys;

		public SaveCrowd() { }

		/// <summary>
		/// One SaveGuy per guy present at init; export indexes the crowd by these positions.
		/// </summary>
		public void init( CrowdControl o ) {
			guys = new SaveGuy[ o.guys.Length ];
			for( int k = 0 ; k < guys.Length ; k++ ) {
				guys[k] = new SaveGuy();
			}
		}

		public void export( CrowdControl o ) {
			for( int k = 0 ; k < guys.Length ; k++ ) {
				guys[k].export( o.guys[k] );
			}
		}
	}

// --- SaveGuy ------------------------------------------------------

	[System.Serializable]
	public class SaveGuy {

		public GuyStory story;
		public GuyPhase phase;
		public SaveGuyMove move = new SaveGuyMove();
		public SaveBusTrip trip = new SaveBusTrip();
		public SaveBodyKinex kinex = new SaveBodyKinex();
		
		public SaveGuy() { }

		public void export( GuyControl o ) {   
			story = o.story;
			phase = o.phase;
			move.export( o.move );
			trip.export( o.trip );
			kinex.export( o.kinex );
		}
	}

// --- SavePopper -----------------------------------------------

	[System.Serializable]
	public class SavePopper {

		public SavePopList list = new SavePopList();
		public int done;
		public int total;
		public int remain;
		public float rate;
		public float dtime;
		public float ctime;
		public float height;
		public Transform source; 
		public PopRun run;
		public PopType type;
		public PopKind kind;

		public SavePopper() { }

		public void export( BonPopper o ) {
			list.export( o.list );
			done = o.done;
			total = o.total;
			remain = o.remain;
			rate = o.rate;
			dtime = o.dtime;
			ctime = o.ctime;
			height = o.height;
			source = o.source;
			run = o.run;
			type = o.type;
			kind = o.kind;
		}
	}

// --- SavePopList -----------------------------------------------

	[System.Serializable]
	public class SavePopList {

		public ItemType[] items;
		public GoodControl[] goods;

		public SavePopList() { }

		public void export( PopList o ) {			
			// Fresh arrays on each export, so later additions or removals in the live lists do not
			// change the snapshot's length.
			items = new ItemType[ o.items.Count ];
			goods = new GoodControl[ o.goods.Count ];
			for( int k = 0 ; k < items.Length ; k++ ) {
				items[k] = o.items[k];
			}
			for( int k = 0 ; k < goods.Length ; k++ ) {
				goods[k] = o.goods[k];
			}					
		}
	}

// --- SaveDecors ------------------------------------------------

	[System.Serializable]
	public class SaveDecors {
		
		public int count;
		public SaveDecor[] decors;
		
		public SaveDecors() { }

		public void init( SceneDecorator o ) {
			count = o.gobs.Length;
			decors = new SaveDecor[ count ];
			for( int k = 0 ; k < count ; k++ ) {
				decors[k] = new SaveDecor();
			}
		}

		public void export( SceneDecorator o ) {
			for( int k = 0 ; k < count ; k++ ) {
				decors[k].export( o.gobs[k] );
			}
		}
	}

// --- SaveDecor -------------------------------------------------

	[System.Serializable]
	public class SaveDecor {
		
		public int active;
		public SaveTransform tm = new SaveTransform();
		
		public SaveDecor() { }

		public void export( GameObject o ) {
			// Stored as 1 or 0 from activeSelf.
			active = o.activeSelf ? 1 : 0 ;
			tm.export( o.transform );
		}
	}

// --- SaveScene -------------------------------------------------

	[System.Serializable]
	public class SaveScene {
		
		public int lCount;
		public SaveStopLight[] stopLights;

		public int bCount;
		public SaveBusStation[] busStations;
		
		public int gCount;
		public SaveGasStation[] gasStations;

		public SaveBodyKinex seeSawRoll = new SaveBodyKinex();  
		public SaveBodyKinex seeSawPlank = new SaveBodyKinex();    
		public SaveBodyKinex plexRingWheel = new SaveBodyKinex();
		  
		public SaveScene() { }

		public void init( SceneControl o ) {
			// Sizes each array from the scene's current counts; export loops over these counts.
			lCount = o.stopLights.Length;
			stopLights = new SaveStopLight[ lCount ];
			bCount = o.busStations.Length;
			busStations = new SaveBusStation[ bCount ];
			gCount = o.gasStations.Length;
			gasStations = new SaveGasStation[ gCount ];

			for( int k = 0 ; k < lCount ; k++ ) stopLights[k] = new SaveStopLight();
			for( int k = 0 ; k < bCount ; k++ ) busStations[k] = new SaveBusStation();
			for( int k = 0 ; k < gCount ; k++ ) gasStations[k] = new SaveGasStation();
		}  
		
		public void export( SceneControl o ) {

			seeSawRoll.export( o.seeSawRoll );
			seeSawPlank.export( o.seeSawPlank );
			plexRingWheel.export( o.plexRingWheel );

			for( int k = 0 ; k < lCount ; k++ ) stopLights[k].export( o.stopLights[k] );
			for( int k = 0 ; k < bCount ; k++ ) busStations[k].export( o.busStations[k] ); 
			for( int k = 0 ; k < gCount ; k++ ) gasStations[k].export( o.gasStations[k] );
		}
	}

// --- SaveStopLight ------------------------------------------------

	[System.Serializable]
	public class SaveStopLight {

		public int index;
		public float timestamp;       
		public SaveStopLamps lamps = new SaveStopLamps();    
		
		public SaveStopLight() { }

		public void export( StopLightControl o ) {  
			// A null light is logged and skipped, keeping whatever this entry held before.
			if( o == null ) { Debug.LogError( "SaveStopLight.export() o = null" ); return; }
			index = o.index;
			timestamp = o.timestamp; 
			lamps.export( o.lamps );
		}
	}
	
// --- SaveStopLamps ------------------------------------------------

	[System.Serializable]
	public class SaveStopLamps {
		
		public int phase;
		public float duration;
		public Vector2 phaseDuration;
		
		public SaveStopLamps() { }

		public void export( StopLamps o ) {
			phase = o.phase;
			duration = o.duration;
			phaseDuration = o.phaseDuration; 
		}
	}

// ------- SaveGasStation -----------------------------------------

	[System.Serializable]
	public class SaveGasStation {

		public CarControl[] cars;

		public SaveGasStation() { }

		public void export( GasStationControl o ) {
			// The new array is filled with the current cars in list order.
			cars = new CarControl[ o.cars.Count ];
			o.cars.CopyTo( cars );
		}
	}

// ------- SaveBusStation -----------------------------------------

	[System.Serializable]
	public class SaveBusStation {

		public int index;
		public int enterCount;
		public int leaveCount;
		public bool busArrived;
		public bool miniArrived;

		public SaveBusStation() { }

		public void export( BusStationControl o ) {
			enterCount = o.enterCount;
			leaveCount = o.leaveCount;
			busArrived = o.busArrived;
			miniArrived = o.miniArrived;
		}

	}

// ------- SaveSmokes ---------------------------------------------

	[System.Serializable]
	public class SaveSmokes {

		public int ballCount;
		public int cloudCount;
		public SaveSmokePool balls = new SaveSmokePool();
		public SaveSmokePool clouds = new SaveSmokePool();
		
		public SaveSmokes() { }

		public void init() {
			balls.init( Smokes.balls );
			clouds.init( Smokes.clouds );
		}

		public void export() {
			// Counts are copied on each export, while the pool arrays keep the size set by init.
			ballCount = Smokes.ballCount;
			cloudCount = Smokes.cloudCount;
			balls.export( Smokes.balls );
			clouds.export( Smokes.clouds );
		}
	}

// ------- SaveSmokePool -------------------------------------------

	[System.Serializable]
	public class SaveSmokePool {

		public int pos;
		public SaveSmokeItem[] items;

		public SaveSmokePool() { }

		public void init( SmokePool o ) {	
			// One save item per pool item; export copies pos and each item by index.
			items = new SaveSmokeItem[ o.items.Length ];	          		
			for( int k = 0 ; k < items.Length ; k++ ) {
				items[k] = new SaveSmokeItem();
			}
		}

		public void export( SmokePool o ) {
			pos = o.pos;
			for( int k = 0 ; k < items.Length ; k++ ) {
				items[k].export( o.items[k] );
			}
		}
	}

}
