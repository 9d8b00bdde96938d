/*
 * Drives one letter tile on the grid: its letter, its type (normal, rock, token, padlock, bomb,
 * line exploder, double letter), the slot that holds it, and how it looks and moves. SetTileType
 * is the single place that changes the type, and it reconfigures the background, letter, effect
 * and overlay renderers to match. The fall methods detach the tile from its slot, reserve a
 * destination slot and hand the motion to sc_Lerper, whose OnFinished callback assigns the tile to
 * the destination; Update sees the finished move and plays the landing bounce.
 * ComunicateNewGameHand resets per-turn flags and, after a valid word, flips padlocks and ticks
 * bombs. A static sorting-order table shared by all tiles lets selection lift a tile above the
 * rest and lets deselection put it back once its BouncyScale animation ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;  
/// <summary>
/// The tile needs sc_Lerper, SpriteRenderer, BouncyScale and BouncyRotation components on the same
/// object, a SpriteRenderer on child 0 for the letter, and children named "OverlayEffect" and
/// "TileEffect"; the methods below fetch these without checking that they exist.
/// </summary>
public class sc_Tile : MonoBehaviour {
    #region CONSTS
    /// <summary>
    /// World-space speed passed to sc_Lerper.Go for vertical falls and token moves; diagonal falls
    /// use 1.5 times this, 14.4.
    /// </summary>
    public const float TILE_FALL_SPEED = 9.6f;
    public const float TILE_FALL_DELAY = 0.05f;
    public const int MAX_BOMB_COUNTDOWN = 9;
    public const int TILE_DESTROY_BASE_SCORE = 250;
    public const int TILE_DESTROY_XPLODER_SCORE = 270;
    public const int FRAMES_AFTER_EXPLOSION_BEFORE_DIAGONAL_FALL = 24;

    /// <summary>
    /// The integer value of each member indexes a row of originalSortingOrders, and that table is
    /// sized from the number of names, so adding or reordering members shifts which row each type
    /// reads.
    /// </summary>
    public enum TileType
    {
        Normal,
        Rock_3,
        Rock_2,
        Rock_1,
        Token,                  //attivatore che permette di inserire le lettere
        TokenTarget,            //destinazione di inserimento dell'attivatore
        LineXploder,            //esplosore ammazza muri
        Padlock_locked,         //lettera bloccata
        Padlock_unlocked,       //lettera sbloccata
        Bomb,                   //si esplode in 5 turni
        DoubleLetter,
    }
    /// <summary>
    /// Exposes the slot's power-up explode value under a tile-side name; it holds the same number
    /// as sc_Slot.XPLODE_POWERUP.
    /// </summary>
    public static class ExplodeType { public const int PowerUp = sc_Slot.XPLODE_POWERUP; }
    #endregion
    
    #region SPRITES
        public static readonly string SPRITENAME_TILEBACKGROUND_NORMAL = "lettera";
        public static readonly string SPRITENAME_TILEBACKGROUND_XPLODER = "lettera_speciale";
        public static readonly string SPRITENAME_TILEBACKGROUND_XPLODER_PRESSED = "lettera_speciale";
        public static readonly string SPRITENAME_TILEBACKGROUND_XPLODER_HIGHLIGHTED = "lettera_speciale_p";
        public static readonly string SPRITENAME_TILEBACKGROUND_PRESSED = "lettera2_p";
        public static readonly string SPRITENAME_TILEEFFECT_NORMAL = "bagliore_lettera";
        public static readonly string SPRITENAME_TILEEFFECT_PRESSED = "bagliore_lettera";

        /// <summary>
        /// Indexed in SetTileType by levelNumber / PathManager.LEVELS_PER_THEME with integer
        /// division, so each block of LEVELS_PER_THEME levels shares one icon, and the array needs
        /// an entry for every theme index that levelNumber can reach.
        /// </summary>
        private readonly string[] SPRITENAME_TOKEN = new string[] { "icona_bosco", "icona_deserto", "icona_antartide", "icona_fattoria", "icona_montagna", "icona_transilvania", "icona_futuro", "icona_pirati", "icona_spazio" };

        [HideInInspector]
        public sc_Slot.NeighbourDir xploderDir;//direzione dell'xplode line
    #endregion

    #region VARIABLES
        /// <summary>
        /// Turns left before a bomb tile explodes. Each valid word lowers it by one in
        /// ComunicateNewGameHand, and SetTileType(Bomb) shows sprite "timer_bomba" plus the count,
        /// e.g. 4 gives "timer_bomba4"; a value of 0 at SetTileType is reset to 5.
        /// </summary>
        public int bombCountDown = 5;

        /// <summary>
        /// Slot currently holding the tile; it is null while the tile is detached, and the fall,
        /// damage and bomb code call members on it, so those paths need it set.
        /// </summary>
        public sc_Slot Slot { get; set; }       //reference allo slot
        /// <summary>
        /// Written only by SetTileType, so the type and the visuals change together.
        /// </summary>
        private TileType tileType_;             //tipo di tile (normale o speciale)
        public TileType tileType                //tipo di tile (normale o speciale)
        {
            get
            {
                return tileType_;
            }
        }
        /// <summary>
        /// Cleared when a token starts its final move to its target; Update and the fall checks
        /// then ignore this tile, and DamageRock will not explode a dead Rock_1.
        /// </summary>
        public bool alive = true;               //se e' stata attivata e distrutta
        /// <summary>
        /// Set back to true after every diagonal fall.
        /// </summary>
        public bool verticalFallAllowed = true;
        /// <summary>
        /// Cleared after a diagonal fall unless freshSpawn is set, so a newly spawned tile can keep
        /// sliding diagonally until the next hand.
        /// </summary>
        public bool diagonalFallAllowed = false;
        /// <summary>
        /// Cleared for every tile in ComunicateNewGameHand.
        /// </summary>
        public bool freshSpawn = false;
    
        private char character_;
        /// <summary>
        /// Setting the letter also renames the GameObject to "Tile_" plus the letter and loads
        /// sprite "letter_" plus the letter. Before Start has cached characterRenderer the sprite
        /// is skipped here, and Start applies it from character_ instead.
        /// </summary>
        public char Character       //lettera presente nella tile, c'e' sempre anche nei tipi di tile speciali
        {
            get { return character_; }
            set 
            {
                character_ = value;
                name = "Tile_" + value;
                if (characterRenderer != null) 
                    characterRenderer.sprite = sc_SpriteAtlas.GetSprite("letter_" + value);
            }
        }
        private sc_Lerper lerper_;
        /// <summary>
        /// Caches the sc_Lerper on first read; the methods in this class still call
        /// GetComponent&lt;sc_Lerper&gt;() directly.
        /// </summary>
        public sc_Lerper lerper        //fa muovere la tile
        {
            get
            {
                if (lerper_ == null)
                        lerper_ = GetComponent<sc_Lerper>();
                return lerper_;
            }
        }

        public sc_Slot.NeighbourDir XploderDirection;

        /// <summary>
        /// Width in world units of the background sprite's bounds, caching the background renderer
        /// on first use.
        /// </summary>
        public float size                   //dimensione della tile
        {
            get
            {
                if (tileRenderer == null) { tileRenderer = GetComponent<SpriteRenderer>(); }
                return tileRenderer.bounds.size.x;
            }
        }

        public bool isRock                  //identifica se un oggetto e' di tipo rock
        {
            get {
                return tileType == TileType.Rock_1 || tileType == TileType.Rock_2 || tileType == TileType.Rock_3;
            }
        }

        /// <summary>
        /// Set when a fall starts and cleared by Update once the lerper has stopped, which also
        /// triggers the landing bounce; the fall checks refuse to start a new fall while it is set.
        /// </summary>
        public bool falling = false;        //se la tile sta cadendo giu'

        /// <summary>
        /// Guards AnimationSpawn so a second call made while the spawn coroutine is still waiting
        /// does not start another one.
        /// </summary>
        private bool coroutineStarded_AnimationSpawn = false;
        /// <summary>
        /// Limits DamageRock to one step of damage per hand; ComunicateNewGameHand clears it.
        /// </summary>
        public bool alreadyHitThisTurn = false;
    
        /// <summary>
        /// Cached renderers: characterRenderer is child 0, overlayRenderer and tileEffectRenderer
        /// are the children named "OverlayEffect" and "TileEffect", and tileRenderer is the
        /// background on this object. SetTileType fills any that are still null, so it can run
        /// before Start.
        /// </summary>
        private SpriteRenderer                  //variabili di cache per le componenti, SpriteRenderers
            characterRenderer,
            tileRenderer,
            tileEffectRenderer,
            overlayRenderer;
    #endregion

    #region UNITY_CALLS
        /// <summary>
        /// Caches the renderers and applies the letter sprite; this needs child 0 to carry a
        /// SpriteRenderer and a child named "OverlayEffect" to exist.
        /// </summary>
        void Start(){
            if (characterRenderer == null)
                characterRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            characterRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            // Reapplies the letter from character_ because the Character setter may have run
            // before this renderer was cached.
            characterRenderer.sprite = sc_SpriteAtlas.GetSprite("letter_" + character_);
            tileRenderer = GetComponent<SpriteRenderer>();
            overlayRenderer = transform.Find("OverlayEffect").GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Runs every frame for live tiles only: it moves a token that has reached its target and
        /// detects the end of a fall.
        /// </summary>
        void Update() {
            if (!alive)
                return;

            // When Rules.TockenIsArrived reports a destination slot, the token lerps to it, the
            // slot takes the tile on arrival, and alive is cleared so this branch and the fall
            // checks never run for it again.
            if (tileType_ == TileType.Token) {     //il token arrivato a destinazione vi si sposta
                sc_Slot destination = null;
                if (Rules.TockenIsArrived(this, out destination)) {
                    GetComponent<sc_Lerper>().Go(destination.transform, Vector3.zero, 0f, TILE_FALL_SPEED);
                    GetComponent<sc_Lerper>().OnFinished = new sc_Lerper.OnFinishedAction(destination.AssignTile);
                    alive = false;
                }
            }

            // A disabled sc_Lerper is treated as arrival; FallDown only starts a move when the
            // lerper is disabled, so the same flag marks "moving".
            if (falling && !GetComponent<sc_Lerper>().enabled) {   //caduta terminata
                AnimationRebound();
                falling = false;
            }
        }

        #region MOVEMENT
            /// <summary>
            /// Shared by every tile and built once by the first SaveOriginalSortOrder call. There
            /// is one row per TileType; column 0 holds the background order, column 1 the slot
            /// overlay order, and columns 2 and up the child SpriteRenderers in transform order. It
            /// is null until that first call, and RestoreSortingOrder and AnimationSelect index it
            /// directly, so saving must come first.
            /// </summary>
            static int [,] originalSortingOrders;

		    /// <summary>
		    /// Puts the stored sorting orders for the current type back on the background and each
		    /// child renderer, matching children to columns 2 and up in transform order. It does
		    /// nothing when the background already has its stored value, unless force is true. The
		    /// slot overlay is not read from column 1; it is placed 2 above the background, or 1
		    /// below for LineXploder. With a stored background of 3, a normal tile's slot overlay
		    /// goes to 5.
		    /// </summary>
		    public void RestoreSortingOrder(bool force) {
            
			    if (tileRenderer.sortingOrder != originalSortingOrders[(int)tileType, 0] || force) {
				    //tutti
				    tileRenderer.sortingOrder = originalSortingOrders[(int)tileType, 0];
				    if (Slot != null) {
					    //slot
					    if (tileType != TileType.LineXploder)
						    Slot.overlayRenderer.sortingOrder = tileRenderer.sortingOrder + 2;
					    else
						    Slot.overlayRenderer.sortingOrder = tileRenderer.sortingOrder - 1;
				    }
				    //le eventuali lettere!
				    int tilesFetched =  2;
				    // Child renderers are matched to columns by position, so every tile must have
				    // the same child layout as the tile that built the table.
				    foreach (Transform child in transform) {
					    SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
					    if (childSprite != null) {
						    childSprite.sortingOrder = originalSortingOrders[(int)tileType, tilesFetched];
						    tilesFetched++;
					    }
				    }
			    }
		    }

		    /// <summary>
		    /// Builds the shared table only on the first call, from this tile's current orders. It
		    /// counts the child SpriteRenderers n and allocates n + 2 columns, e.g. 3 children give
		    /// 5 columns. Every type row receives the same values except for the OverlayEffect
		    /// override.
		    /// </summary>
		    public void SaveOriginalSortOrder() {
			    if (originalSortingOrders == null) { //store only the first time
				    int tilesFetched = 0;

				    foreach (Transform child in transform) {
					    SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
					    if (childSprite != null) {
						    tilesFetched ++;
					    }
				    }
				    //matrix initalization

				    originalSortingOrders = new int[System.Enum.GetNames(typeof(TileType)).Length, (tilesFetched + 2)];

				    // One row per enum name, each copied from this same tile.
				    for (int tileTypeAsInt = 0; tileTypeAsInt < System.Enum.GetNames(typeof(TileType)).Length; tileTypeAsInt ++) {    //contatore tile
					
					    originalSortingOrders[tileTypeAsInt, 0] = GetComponent<SpriteRenderer>().sortingOrder;  //index 0 is for main background tile
					    // Without a slot, column 1 stays 0.
					    if (Slot != null) //old calls withouth slot reference
						    originalSortingOrders[tileTypeAsInt, 1] = Slot.overlayRenderer.sortingOrder;           //index 1 is for main slot overlay
					    // Child columns restart at 2 for each row.
					    tilesFetched = 2;
					    foreach (Transform child in transform) {                    //contatore per le sub nelle tile attuali
						    SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
						    if (childSprite != null) {
                                // For Padlock_unlocked and Bomb rows, the child named
                                // "OverlayEffect" stores a fixed 6 instead of its current order;
                                // SetTileType puts the overlay above the tile effect for these two
                                // types.
                                if ((tileTypeAsInt == (int)TileType.Padlock_unlocked || tileTypeAsInt == (int)TileType.Bomb) && child.name == "OverlayEffect")  {
                                    //HARDCODE overlay restore sorting
                                    originalSortingOrders[tileTypeAsInt, tilesFetched] = 6;
                                }
                                else {
                                    originalSortingOrders[tileTypeAsInt, tilesFetched] = childSprite.sortingOrder;
                                }
							    tilesFetched ++;
						    }
					    }
				    }
			    }
		    }
        #endregion
        /// <summary>
        /// Resets alreadyHitThisTurn and freshSpawn for every tile. The type changes below only
        /// happen when lastWordWasValid is true. A locked padlock becomes unlocked and an unlocked
        /// one locks again, each with the second-half flip animation and a sound. A bomb's
        /// countdown drops by one; at 0 or below it explodes, otherwise SetTileType(Bomb) refreshes
        /// the timer sprite. Starting at 2, one valid word shows "timer_bomba1" and the next one
        /// explodes it.
        /// </summary>
        public void 
            ComunicateNewGameHand(bool lastWordWasValid) {  //proseguio a fare da tutte le tile spawnate, riimposta se il player potra' o no far cadere le tile
			
			alreadyHitThisTurn = false;

			freshSpawn = false;

			if (lastWordWasValid) {
				
				if (tileType == TileType.Padlock_locked) {
                    
                    AnimationRotation_SecondHalf();
                    
                    SetTileType(TileType.Padlock_unlocked);
                    
                    SoundsManager.PlayEffectSolo(SoundsDictionary.PADLOCK_FLIP);
				}
                else if (tileType == TileType.Padlock_unlocked) {
                    AnimationRotation_SecondHalf();
                    
                    SetTileType(TileType.Padlock_locked);         //il lucchetto viene riagganciato
                    SoundsManager.PlayEffect(SoundsDictionary.PADLOCK_FLIP);
				}
				else if (tileType == TileType.Bomb) {
					
					bombCountDown --;

					if (bombCountDown <= 0) {
						// Explodes through the slot, so this tile needs a Slot here; the fx prefab
						// below is also parented under Slot.parentGrid.effectCanvas.
						Slot.ExplodeTile(0f, -1);

						// The score counter is only updated when a MatchManager instance exists.
						if (MatchManager.Instance != null)
							MatchManager.Instance.Scores.badBombsExploded ++;
						
						GameObject g = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Game Elements/Effects/Powerup_bomb_fx"), transform.position, Quaternion.identity);
						
						g.transform.SetParent(Slot.parentGrid.effectCanvas.transform);

                        SoundsManager.PlayEffectSolo(SoundsDictionary.BOMB_EXPLODE);
					} else {
						// Re-running SetTileType with the same type reloads the timer sprite for
						// the new count.
						SetTileType(TileType.Bomb);
					}
				}
			}
		}

        #region FALL
        /// <summary>
        /// Starts FallDown when the tile has a slot, is alive, is not already falling, and
        /// Rules.CanFallDown accepts the slot below; it returns true in that case.
        /// </summary>
        public bool         //true: la tile puo cadere verticalmente
            CheckVerticalFall() {
                if (Slot != null && !falling && alive && Rules.CanFallDown(this, Slot.GetFloorSlot())) {
                    FallDown();
                    return true;
                }
                return false;
            }

        /// <summary>
        /// The left floor slot is tried before the right, so when both are open the tile always
        /// falls left; it returns true when a diagonal fall was started.
        /// </summary>
        public bool         //true: la tile puo cadere diagonalmente
            CheckDiagonalFall() {
                if (Slot != null && !falling && alive) {
                    if (Rules.CanFallDownDiagonally(this, Slot.GetFloorSlot_left())) {
                        FallDown_toSide(true);
                        return true;
                    }

                    if (Rules.CanFallDownDiagonally(this, Slot.GetFloorSlot_right())){
                        FallDown_toSide(false);
                        return true;
                    }
                }
                return false;
            }

        /// <summary>
        /// Falls as far as the rules allow in one move: starting from the slot below, it keeps
        /// stepping down while Rules.CanFallDown accepts the next floor slot, so with three free
        /// slots below the destination is the third. The tile is registered with the grid as
        /// moving, removed from its slot (which keeps it as leavingTile), and the destination is
        /// marked reservedFor this tile until the lerper's OnFinished assigns it there. The loop
        /// relies on Rules.CanFallDown rejecting a null floor slot at the bottom of a column.
        /// </summary>
        public void FallDown() {           //fa cadere la tile fino all'ultimo slot libero sotto di lei
            sc_Lerper tileLerper = GetComponent<sc_Lerper>();
            // Nothing happens while the lerper is still running a previous move.
            if (Slot.GetFloorSlot() != null && !tileLerper.enabled) {
                Slot.parentGrid.RegisterMovingTile(this);
                Slot.AssignTile(null);
                Slot.leavingTile = this;

                sc_Slot destination = Slot.GetFloorSlot();
                while (Rules.CanFallDown(this, destination.GetFloorSlot()))
                    destination = destination.GetFloorSlot();

                tileLerper.Go(destination.transform, Vector3.zero, 0f, TILE_FALL_SPEED);
                tileLerper.OnFinished = new sc_Lerper.OnFinishedAction(destination.AssignTile);
                destination.reservedFor = this;
                falling = true;
            }
        }

        /// <summary>
        /// Moves exactly one slot diagonally, at 1.5 times the vertical speed, with the same grid
        /// registration, slot release and reservation steps as FallDown.
        /// </summary>
        public void FallDown_toSide(bool leftOrRight) {     //true: cade a sinistra, false: a destra
            sc_Lerper tileLerper = GetComponent<sc_Lerper>();
            sc_Slot destination = leftOrRight ? Slot.GetFloorSlot_left() : Slot.GetFloorSlot_right();
            if (destination != null && !tileLerper.enabled) {
                Slot.parentGrid.RegisterMovingTile(this);
                Slot.AssignTile(null);
                Slot.leavingTile = this;

                tileLerper.Go(destination.transform, Vector3.zero, 0f, TILE_FALL_SPEED * 1.5f);
                tileLerper.OnFinished = new sc_Lerper.OnFinishedAction(destination.AssignTile);
                destination.reservedFor = this;
                verticalFallAllowed = true;
                if (!freshSpawn)
                    diagonalFallAllowed = false;
                falling = true;
            }
        }
        #endregion


        /// <summary>
        /// Lowers a rock by one stage per hand: Rock_3 becomes Rock_2 and then Rock_1, each with a
        /// hit animation and a dust effect, and a live Rock_1 is exploded through its slot. A
        /// Rock_3 hit on three different hands is therefore destroyed on the third. The rock sound
        /// and the per-hand flag are applied on any call that gets past the guard, whatever the
        /// tile type.
        /// </summary>
        public void 
            DamageRock()             //riduce la durezza dei sassi e ne cambia lo sprite. sassi_1 (piccolo) quando colpito ritorna letteraNormale.
            {
                if (alreadyHitThisTurn) return;

				if (tileType == TileType.Rock_3) {
					SetTileType(TileType.Rock_2);
                    AnimationHit();

					// The dust effect is rotated to the grid's current orientation so it lines up
					// with the rotated board.
					GameObject g = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Game Elements/Effects/Particles_RockDust"), Slot.transform.position, sc_Grid.GetRotationFromOrientation_quaternion(Slot.parentGrid.currentOrientation));
				} else if (tileType == TileType.Rock_2) {
					SetTileType(TileType.Rock_1);
                    AnimationHit();

					GameObject g = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Game Elements/Effects/Particles_RockDust"), Slot.transform.position, sc_Grid.GetRotationFromOrientation_quaternion(Slot.parentGrid.currentOrientation));
				} else if (tileType == TileType.Rock_1 && alive) {
					Slot.ExplodeTile(0f, 0);
					Slot.RockDestroyEffect_GoOff();
				}
                SoundsManager.PlayEffect(SoundsDictionary.TILE_DESTRUCTION_ROCK);

				alreadyHitThisTurn = true;
            }
    #endregion



        #region DESTROY
        /// <summary>
        /// Name of the scene object that collects deactivated tiles.
        /// </summary>
        private readonly string TILE_GARBAGE_OBJECT_NAME = "TileGarbage";

        /// <summary>
        /// In both modes the tag is cleared to "Untagged" first. With false, the tile is
        /// deactivated and moved under a "TileGarbage" object at x = -10000; that object is created
        /// on first need, and later calls find it by name.
        /// </summary>
        public void DestroyTile(bool destroyObject) {     //true: distrugge il gameObject, false: lo disattiva e lo sposta nel contenitore degli scarti
            gameObject.tag = "Untagged";
            if (destroyObject) {
                Destroy(gameObject);
            } else {
                GameObject garbage = GameObject.Find(TILE_GARBAGE_OBJECT_NAME);
                if (garbage == null) {
                    garbage = new GameObject(TILE_GARBAGE_OBJECT_NAME);
                    garbage.transform.position = new Vector3(-10000f, 0f, 0f);
                }
                gameObject.SetActive(false);
                gameObject.transform.SetParent(garbage.transform);
                gameObject.transform.localPosition = Vector3.zero;
            }
        }
        #endregion

        #region ROTATION
        /// <summary>
        /// Sets only the resting rotation for the given orientation; the East argument is not used
        /// when relative is false.
        /// </summary>
        public void RotateTile(sc_Grid.GridOrientation gridOrientation) {
            RotateTile(sc_Grid.GridOrientation.East, gridOrientation, false);
        }

        //relative false: imposta solo la rotazione originale, true: ruota la tile dall'orientamento di partenza
        public void RotateTile(sc_Grid.GridOrientation fromOrientation, sc_Grid.GridOrientation gridOrientation, bool relative) {
            // When relative is false, it stores the resting angle for the target orientation in
            // bouncyRotation.originalRotation (North 0, East 270, West 90, South 180) and returns
            // without moving the transform. When relative is true, it snaps the tile to the angle
            // of fromOrientation and animates rotationAmount degrees, with inverseDirection
            // picking the turn direction. For example, East to North starts at 270 and turns 90.
            // When from and to are the same, the angles stay 0 and Go still runs.
            BouncyRotation bouncyRotation = GetComponent<BouncyRotation>();
            float rotationAmount = 0f;      //gradi da percorrere
            float startRotation = 0f;       //rotazione di partenza

            switch (gridOrientation) {
            case sc_Grid.GridOrientation.North:
                if (!relative) {
                    bouncyRotation.originalRotation = new Vector3(0f, 0f, 0f);
                    return;
                }
                bouncyRotation.enabled = true;
                switch (fromOrientation) {
                case sc_Grid.GridOrientation.East:
                    startRotation = 270f; rotationAmount = 90f; bouncyRotation.inverseDirection = false;
                    break;
                case sc_Grid.GridOrientation.West:
                    startRotation = 90f; rotationAmount = 90f; bouncyRotation.inverseDirection = true;
                    break;
                case sc_Grid.GridOrientation.South:
                    startRotation = 180f; rotationAmount = 180f; bouncyRotation.inverseDirection = false;
                    break;
                }
                break;

            case sc_Grid.GridOrientation.East:
                if (!relative) {
                    bouncyRotation.originalRotation = new Vector3(0f, 0f, 270f);
                    return;
                }
                bouncyRotation.enabled = true;
                switch (fromOrientation) {
                case sc_Grid.GridOrientation.North:
                    startRotation = 0f; rotationAmount = 90f; bouncyRotation.inverseDirection = true;
                    break;
                case sc_Grid.GridOrientation.West:
                    startRotation = 90f; rotationAmount = 180f; bouncyRotation.inverseDirection = false;
                    break;
                case sc_Grid.GridOrientation.South:
                    startRotation = 180f; rotationAmount = 90f; bouncyRotation.inverseDirection = false;
                    break;
                }
                break;

            case sc_Grid.GridOrientation.West:
                if (!relative) {
                    bouncyRotation.originalRotation = new Vector3(0f, 0f, 90f);
                    return;
                }
                bouncyRotation.enabled = true;
                switch (fromOrientation) {
                case sc_Grid.GridOrientation.North:
                    startRotation = 0f; rotationAmount = 90f; bouncyRotation.inverseDirection = false;
                    break;
                case sc_Grid.GridOrientation.East:
                    startRotation = 270f; rotationAmount = 180f; bouncyRotation.inverseDirection = false;
                    break;
                case sc_Grid.GridOrientation.South:
                    startRotation = 180f; rotationAmount = 90f; bouncyRotation.inverseDirection = true;
                    break;
                }
                break;

            case sc_Grid.GridOrientation.South:
                if (!relative) {
                    bouncyRotation.originalRotation = new Vector3(0f, 0f, 180f);
                    return;
                }
                bouncyRotation.enabled = true;
                switch (fromOrientation) {
                case sc_Grid.GridOrientation.North:
                    startRotation = 0f; rotationAmount = 180f; bouncyRotation.inverseDirection = true;
                    break;
                case sc_Grid.GridOrientation.West:
                    startRotation = 90f; rotationAmount = 90f; bouncyRotation.inverseDirection = false;
                    break;
                case sc_Grid.GridOrientation.East:
                    startRotation = 270f; rotationAmount = 90f; bouncyRotation.inverseDirection = true;
                    break;
                }
                break;

            // Any orientation outside these four leaves the tile untouched.
            default:
                return;
            }

            // The start angle is applied before Go so the animation begins from the previous
            // orientation rather than from the current transform.
            transform.rotation = Quaternion.Euler(0f, 0f, startRotation);
            bouncyRotation.rotationAmount_degrees.z = rotationAmount;
            bouncyRotation.Go();
        }
        #endregion

        #region ANIMATIONS
        /// <summary>
        /// With a delay of 0 it scales the tile from 1.05 down to 0 with no rebound. Any other
        /// delay waits in a coroutine and then calls this method again with 0.
        /// </summary>
        public void AnimationExplode(float delay = 0)         //animazione di una tile esploda x eliminazione
        {
            if (delay == 0f) {
                BouncyScale comp = GetComponent<BouncyScale>();
			    comp.initialScale = 1.05f;
			    comp.finalScale = 0f;
			    comp.bounceSize = 0.5f;
			    comp.scaleFactor = Vector3.one;
			    comp.rebound = false;
			    comp.reboundDecay = 0f;
			    comp.speed = 8f;
                comp.Go();
            } else {
                StartCoroutine(AnimationExplode_(delay));
            }
        }

        public IEnumerator AnimationExplode_(float delay) {
            yield return new WaitForSeconds(delay);
            AnimationExplode(0f);
        }

        /// <summary>
        /// Squash on the vertical axis only (scaleFactor is y alone), starting at 0.9 and
        /// rebounding to 1.
        /// </summary>
        public void AnimationHitFromTop()   //animazione di una tile quando viene colpita.
        {
            BouncyScale comp = GetComponent<BouncyScale>();
			comp.initialScale = .9f;
			comp.finalScale = 1f;
			comp.bounceSize = .4f;
			comp.scaleFactor = new Vector3(0f, 1f, 0f);
			comp.rebound = true;
			comp.speed = 21f;
			comp.reboundDecay = 0.1f;
            comp.Go();
        }

        /// <summary>
        /// Landing squash, played by Update when a fall ends; its rebound decay of 0.47 is higher
        /// than the other animations use.
        /// </summary>
        public void AnimationRebound()      //animazione di una tile che "rimbalza"
        {
            BouncyScale comp = GetComponent<BouncyScale>();
			comp.initialScale = .85f;
			comp.finalScale = 1f;
			comp.bounceSize = .5f;
			comp.scaleFactor = new Vector3(0f, 1f, 0f);
			comp.rebound = true;
			comp.speed = 22f;
			comp.reboundDecay = 0.47f;
            comp.Go();
        }

        //animazione di una tile quando viene selezionata dal player.
        public void
            AnimationSelect(int sortOrderMultiplier)
        {
            BouncyScale comp = GetComponent<BouncyScale>();
			comp.initialScale = 1f;
			comp.finalScale = 1.3f;
			comp.bounceSize = .4f;
			comp.scaleFactor = new Vector3(1f, 1f, 0f);
			comp.rebound = true;
			comp.speed = 21f;
			comp.reboundDecay = 0.1f;
            comp.Go();

			StopCoroutine("RestoreSortingOrder_");

            tileRenderer.sortingOrder = originalSortingOrders[(int)tileType, 0] + (100 * sortOrderMultiplier);

			//slot
			if (Slot != null) {
				if (tileType != TileType.LineXploder)
					Slot.overlayRenderer.sortingOrder = tileRenderer.sortingOrder + 2;
				else
					Slot.overlayRenderer.sortingOrder = tileRenderer.sortingOrder - 1;
			}
			//le eventuali lettere!
			int tilesFetched =  2;
            foreach (Transform child in transform) {
                SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
                if (childSprite != null) {
                    childSprite.sortingOrder = originalSortingOrders[(int)tileType, tilesFetched] + (100 * sortOrderMultiplier);
                    tilesFetched++;
                }
            }
        }

        //animazione di una tile quando viene evidenziata (quanto un token puo' passarci sopra).
        public void AnimationHighlight()
        {
            BouncyScale comp = GetComponent<BouncyScale>();
			comp.initialScale = .9f;
			comp.finalScale = 1.02f;
			comp.bounceSize = .4f;
			comp.scaleFactor = new Vector3(1f, 1f, 0f);
			comp.rebound = true;
			comp.speed = 21f;
			comp.reboundDecay = 0.1f;
            comp.Go();
        }

        //animazione di una tile quando viene mostrata come un suggerimento.
        public void AnimationHint()
        {
            BouncyScale comp = GetComponent<BouncyScale>();
			comp.initialScale = .9f;
			comp.finalScale = 1.02f;
			comp.bounceSize = .4f;
			comp.scaleFactor = new Vector3(1f, 1f, 0f);
			comp.rebound = true;
			comp.speed = 11f;
			comp.reboundDecay = 0.1f;
            comp.Go();
        }

        //animazione di una tile quando viene deselezionata.
        public void AnimationDeselect() {
			BouncyScale comp = GetComponent<BouncyScale>();
			if (comp != null){
				comp.initialScale = 1.3f;
				comp.finalScale = 1f;
				comp.bounceSize = .4f;
				comp.scaleFactor = new Vector3(1f, 1f, 0f);
				comp.rebound = true;
				comp.speed = 21f;
				comp.reboundDecay = 0.1f;
				comp.Go();
			}
			StartCoroutine("RestoreSortingOrder_");
        }

        /// <summary>
        /// Waits one frame at a time while BouncyScale.going is true, then runs a non-forced
        /// restore.
        /// </summary>
        public IEnumerator RestoreSortingOrder_() {
			BouncyScale bs = GetComponent<BouncyScale>();
			while(bs.going) { yield return 0; }
			RestoreSortingOrder(false);
        }
        
        //animazione di una tile quando riceve dei token.
        public void AnimationHit()      
        {
            BouncyScale comp = GetComponent<BouncyScale>();
			comp.initialScale = 1.2f;
			comp.finalScale = 1f;
			comp.bounceSize = .5f;
			comp.scaleFactor = new Vector3(1f, 1f, 0f);
			comp.rebound = true;
			comp.speed = 25f;
			comp.reboundDecay = 0.1f;
            comp.Go();
        }

        /// <summary>
        /// Hides the tile at once by zeroing its scale and the BouncyScale endpoints, then grows it
        /// in after the delay.
        /// </summary>
        public void AnimationSpawn(float delay) {
            if (!coroutineStarded_AnimationSpawn)
            {
				transform.localScale = Vector3.zero;
				GetComponent<BouncyScale>().initialScale = 0f;
				GetComponent<BouncyScale>().finalScale = 0f;

                StartCoroutine(AnimationSpawn_(delay));
            }
        }

        //animazione di una tile quando spawna.
        IEnumerator AnimationSpawn_(float delay)
        {
			// The flag is set before waiting and cleared after Go, so only the wait itself is
			// protected against a second start.
			coroutineStarded_AnimationSpawn = true;
			yield return new WaitForSeconds(delay);

			// Starts from x and z at full size with y at 0, so the tile grows vertically from 0 to
			// 1 with no rebound.
			transform.localScale = new Vector3(1f, 0f, 1f);
			GetComponent<BouncyScale>().initialScale = 0f;

            BouncyScale bs = GetComponent<BouncyScale>();
			bs.initialScale = 0f;
			bs.finalScale = 1f;
			bs.bounceSize = 0f;
			bs.scaleFactor = new Vector3(0f, 1f, 0f);
			bs.rebound = false;
			bs.speed = 20f;
			bs.reboundDecay = 0.1f;
            bs.Go();
            
			coroutineStarded_AnimationSpawn = false;
        }

        //animazione di una tile quando viene girata (lucchetto).
        public void AnimationRotation_FirstHalf() {     //METODI USATI SOLO da ANIM LUCCHETTO
        	BouncyScale comp = GetComponent<BouncyScale>();
			comp.initialScale = 1f;
			comp.finalScale = 0f;
			comp.bounceSize = .1f;
			comp.scaleFactor = new Vector3(1f, 0f, 0f);
			comp.rebound = false;
			comp.speed = 25f;
			comp.reboundDecay = 0.1f;
			comp.Go();
        }

        //animazione di una tile quando viene girata (lucchetto) - seconda meta
        public void AnimationRotation_SecondHalf() {     //METODI USATI SOLO da ANIM LUCCHETTO
			BouncyScale comp = GetComponent<BouncyScale>();
			comp.initialScale = 0f;
			comp.finalScale = 1f;
			comp.bounceSize = .1f;
			comp.scaleFactor = new Vector3(1f, 0f, 0f);
			comp.rebound = false;
			comp.speed = 25f;
			comp.reboundDecay = 0.1f;
			comp.Go();
        }
        #endregion

		/// <summary>
		/// Reads the overlay's local z angle in degrees; it needs overlayRenderer cached by Start
		/// or SetTileType.
		/// </summary>
		public float GetOverlayRotation() {     //utilizzata per sassi che restituisce la rotazione del sasso
			return overlayRenderer.transform.localRotation.eulerAngles.z;
		}

		/// <summary>
		/// Rotates the overlay about the view axis. Flipping sets x scale to the negative of its
		/// absolute value and not flipping sets it positive, so repeated calls with the same flag
		/// give the same result.
		/// </summary>
		public void SetOverlayRotation(float rotation, bool flipHorizontal = false) {       //sassi rotazione
			overlayRenderer.transform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);
			if (flipHorizontal)
				overlayRenderer.transform.localScale = new Vector3(- Mathf.Abs(overlayRenderer.transform.localScale.x), overlayRenderer.transform.localScale.y, overlayRenderer.transform.localScale.z);
			else
				overlayRenderer.transform.localScale = new Vector3(Mathf.Abs(overlayRenderer.transform.localScale.x), overlayRenderer.transform.localScale.y, overlayRenderer.transform.localScale.z);
		}

		/// <summary>
		/// Tints the background renderer, caching it on first use.
		/// </summary>
		public void ChangeTileColor(Color color) { //parametro per il cambiamento del colore del background relativo alla tile di tipo color
            if (tileRenderer == null) {
                tileRenderer = GetComponent<SpriteRenderer>();
            }
            tileRenderer.color = color;
        }

		/// <summary>
		/// Swaps the background sprite by atlas name, caching the renderer on first use.
		/// </summary>
		public void ChangeTileSprite(string spriteName) {//parametro per il cambiamento dello sprite del background relativo alla tile
			if (tileRenderer == null) {
				tileRenderer = GetComponent<SpriteRenderer>();
			}
			tileRenderer.sprite = sc_SpriteAtlas.GetSprite(spriteName);
		}

    #region INIT TILE
		/// <summary>
		/// Stores the new type, caches any renderers still missing (so it works before Start), then
		/// configures the renderers for the type: which of background, letter and effect are
		/// visible, the overlay's sprite, offset, scale, rotation and sorting order, and for some
		/// types the background sprite or color. Cases that don't set the background sprite or
		/// color leave those values as they were.
		/// </summary>
		public void SetTileType(TileType tileType) {
            tileType_ = tileType;
            
            if (overlayRenderer == null) {
                overlayRenderer = transform.FindChild("OverlayEffect").GetComponent<SpriteRenderer>();
            }
            if (tileEffectRenderer == null) {
                tileEffectRenderer = transform.FindChild("TileEffect").GetComponent<SpriteRenderer>();
            }
            if (tileRenderer == null) {
                tileRenderer = GetComponent<SpriteRenderer>();
            }
            if (characterRenderer == null) {
                characterRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            }

			switch (tileType) {
			case TileType.Normal:
                tileRenderer.enabled = true;
				characterRenderer.enabled = true;
				tileEffectRenderer.enabled = true;
                overlayRenderer.sprite = null;
                overlayRenderer.transform.localRotation = Quaternion.identity;
                overlayRenderer.transform.localPosition = Vector3.zero;
                overlayRenderer.transform.localScale = Vector3.one;
                break;

			// Rocks hide the tile and the letter and show only the overlay, drawn at the letter's
			// order and shrunk to 0.9 on Jelly slots. Rock_3 shows "Roccia1", Rock_2 "Roccia2" and
			// Rock_1 "Roccia3".
			case TileType.Rock_3:
                tileRenderer.enabled = false;
				characterRenderer.enabled = false;
				tileEffectRenderer.enabled = false;
                overlayRenderer.transform.localRotation = Quaternion.identity;
                overlayRenderer.transform.localPosition = Vector3.zero;
                overlayRenderer.transform.localScale = Vector3.one;
                if (Slot != null) {
                    if (
                        Slot.slotType == sc_Slot.SlotType.Jelly_1 ||
                        Slot.slotType == sc_Slot.SlotType.Jelly_2 ||
                        Slot.slotType == sc_Slot.SlotType.Jelly_3) {
                        overlayRenderer.transform.localScale = Vector3.one * 0.9f;
                    }
                }
                overlayRenderer.sortingOrder = characterRenderer.sortingOrder;
                overlayRenderer.sprite = sc_SpriteAtlas.GetSprite("Roccia1");
                break;

			case TileType.Rock_2:
                tileRenderer.enabled = false;
				characterRenderer.enabled = false;
				tileEffectRenderer.enabled = false;
				overlayRenderer.transform.localRotation = Quaternion.identity;
                overlayRenderer.transform.localPosition = Vector3.zero;
                overlayRenderer.transform.localScale = Vector3.one;
                overlayRenderer.sortingOrder = characterRenderer.sortingOrder;
				if (Slot != null) {
                    if (
                        Slot.slotType == sc_Slot.SlotType.Jelly_1 ||
                        Slot.slotType == sc_Slot.SlotType.Jelly_2 ||
                        Slot.slotType == sc_Slot.SlotType.Jelly_3) {
                        overlayRenderer.transform.localScale = Vector3.one * 0.9f;
                    }
                }
                overlayRenderer.sprite = sc_SpriteAtlas.GetSprite("Roccia2");
                break;

			case TileType.Rock_1:
				tileRenderer.enabled = false;
				characterRenderer.enabled = false;
				tileEffectRenderer.enabled = false;
				overlayRenderer.transform.localRotation = Quaternion.identity;
                overlayRenderer.transform.localPosition = Vector3.zero;
                overlayRenderer.transform.localScale = Vector3.one;
				if (Slot != null) {
                    if (
                        Slot.slotType == sc_Slot.SlotType.Jelly_1 ||
                        Slot.slotType == sc_Slot.SlotType.Jelly_2 ||
                        Slot.slotType == sc_Slot.SlotType.Jelly_3) {
                        overlayRenderer.transform.localScale = Vector3.one * 0.9f;
                    }
                }
                overlayRenderer.sortingOrder = characterRenderer.sortingOrder;
                overlayRenderer.sprite = sc_SpriteAtlas.GetSprite("Roccia3");
                break;

			// Both types show only the overlay. A token uses the theme icon for the current level,
			// falling back to the first icon when there is no MatchManager; a target uses "porta".
			// The referee registration passes the tile for a token and the slot for a target, with
			// null in the other argument.
			case TileType.Token:
			case TileType.TokenTarget:
				tileRenderer.enabled = false;
				characterRenderer.enabled = false;
				tileEffectRenderer.enabled = false;
				overlayRenderer.transform.localRotation = Quaternion.identity;
                overlayRenderer.transform.localPosition = Vector3.zero;
                overlayRenderer.transform.localScale = Vector3.one;
                overlayRenderer.sortingOrder = characterRenderer.sortingOrder;
                overlayRenderer.sprite = tileType == TileType.Token ?
                    //HARDCODE TOKEN SPRITES
                    sc_SpriteAtlas.GetSprite(SPRITENAME_TOKEN[MatchManager.Instance != null ? MatchManager.Instance.levelNumber / PathManager.LEVELS_PER_THEME : 0]) :
                    sc_SpriteAtlas.GetSprite("porta");
                if (sc_GameReferee.Instance != null)
                    sc_GameReferee.Instance.RegisterToken(
                        tileType == TileType.Token ? this : null,
                        tileType == TileType.Token ? null : Slot
                    );
				break;

			// The overlay sits one order below the letter, and its sprite follows
			// WordBuffer.lastWordInputDirection: any diagonal gives "lettera_speciale3", E or W
			// gives "lettera_speciale2", and N, S or any other value gives "lettera_speciale1".
			// The creation sound plays every time this type is set.
			case TileType.LineXploder:
				tileRenderer.enabled = true;
				tileRenderer.sprite = sc_SpriteAtlas.GetSprite("lettera_speciale");
				characterRenderer.enabled = true;
				tileEffectRenderer.enabled = false;
				overlayRenderer.transform.localRotation = Quaternion.identity;
				overlayRenderer.sortingOrder = characterRenderer.sortingOrder - 1;

				if (WordBuffer.lastWordInputDirection == sc_Slot.NeighbourDir.NW || WordBuffer.lastWordInputDirection == sc_Slot.NeighbourDir.NE || WordBuffer.lastWordInputDirection == sc_Slot.NeighbourDir.SW || WordBuffer.lastWordInputDirection == sc_Slot.NeighbourDir.SE) {
                    overlayRenderer.transform.localPosition = Vector3.up * 0.01f;
                    overlayRenderer.transform.localScale = new Vector3(.95f, .95f, 1);
					overlayRenderer.sprite = sc_SpriteAtlas.GetSprite("lettera_speciale3");
				} else if (WordBuffer.lastWordInputDirection == sc_Slot.NeighbourDir.E || WordBuffer.lastWordInputDirection == sc_Slot.NeighbourDir.W ) {
                    overlayRenderer.transform.localPosition = Vector3.zero;
                    overlayRenderer.transform.localScale = new Vector3(.95f, 1f, 1);
                    overlayRenderer.sprite = sc_SpriteAtlas.GetSprite("lettera_speciale2");
				} else {	// N and S and unkwnown
                    overlayRenderer.transform.localPosition = Vector3.up * 0.02f;
                    overlayRenderer.transform.localScale = new Vector3(.95f, 1f, 1);
					overlayRenderer.sprite = sc_SpriteAtlas.GetSprite("lettera_speciale1");
				}
                SoundsManager.PlayEffect(SoundsDictionary.SPECIAL_TILE_CREATION);
				break;

			// A locked padlock hides the letter and shows "lucchetto_girato" as the background,
			// with no overlay.
			case TileType.Padlock_locked:
				tileRenderer.enabled = true;
				tileRenderer.sprite = sc_SpriteAtlas.GetSprite("lucchetto_girato");
				characterRenderer.enabled = false;
				tileEffectRenderer.enabled = false;
				overlayRenderer.transform.localRotation = Quaternion.identity;
				overlayRenderer.transform.localPosition = Vector3.zero;
				overlayRenderer.transform.localScale = Vector3.one;
                overlayRenderer.sortingOrder = characterRenderer.sortingOrder - 1;
				overlayRenderer.sprite = null;
				break;

			// An unlocked padlock shows the letter with a "lucchetto" overlay offset to the upper
			// right, one order above the tile effect.
			case TileType.Padlock_unlocked:
				tileRenderer.enabled = true;
				tileRenderer.sprite = sc_SpriteAtlas.GetSprite(SPRITENAME_TILEBACKGROUND_NORMAL);
				characterRenderer.enabled = true;
				tileEffectRenderer.enabled = true;
				overlayRenderer.transform.localRotation = Quaternion.identity;
				overlayRenderer.transform.localPosition = new Vector3(.27f,.26f,0);
				overlayRenderer.transform.localScale = Vector3.one;
                overlayRenderer.sortingOrder = tileEffectRenderer.sortingOrder + 1;
                overlayRenderer.sprite = sc_SpriteAtlas.GetSprite("lucchetto");
				break;

			// A bomb uses the same corner overlay position as the unlocked padlock, showing the
			// timer sprite for the current count; a count of 0 is reset to 5 before the name is
			// built.
			case TileType.Bomb:
				tileRenderer.enabled = true;
				tileRenderer.sprite = sc_SpriteAtlas.GetSprite(SPRITENAME_TILEBACKGROUND_NORMAL);
				characterRenderer.enabled = true;
				tileEffectRenderer.enabled = true;
				overlayRenderer.transform.localRotation = Quaternion.identity;
				overlayRenderer.transform.localPosition = new Vector3(.27f, .26f, 0);
                overlayRenderer.transform.localScale = Vector3.one;
				overlayRenderer.sortingOrder = tileEffectRenderer.sortingOrder + 1;
				if (bombCountDown == 0) //FIX INIT
					bombCountDown = 5;
                overlayRenderer.sprite = sc_SpriteAtlas.GetSprite("timer_bomba" + (bombCountDown));
				break;

			// A double letter uses the normal background tinted with
			// ColorDictionary.TILE_COLOR_DOUBLELETTER, and no overlay.
			case TileType.DoubleLetter:
				tileRenderer.enabled = true;
				tileRenderer.sprite = sc_SpriteAtlas.GetSprite(SPRITENAME_TILEBACKGROUND_NORMAL);
                tileRenderer.color = ColorDictionary.TILE_COLOR_DOUBLELETTER;
				characterRenderer.enabled = true;
				tileEffectRenderer.enabled = true;
                overlayRenderer.sprite = null;
                overlayRenderer.transform.localRotation = Quaternion.identity;
                overlayRenderer.transform.localScale = Vector3.one;
                overlayRenderer.transform.localPosition = Vector3.zero;
				break;
			}
		}
        #endregion
}
