/*
 * Manages one cell of a rotatable letter grid: where it sits, its links to its eight neighbours,
 * the tile it holds, its jelly layers and its visual effects. sc_Grid creates each slot, calls
 * Initialize and SetNeighbour to place and link it, then moves tiles in through SpawnTile or
 * AssignTile. ExplodeTile decides whether a tile may be destroyed and starts the ExplodeTile_
 * coroutine. That coroutine asks the grid for a replacement tile, chains any line-exploder blast
 * along a row or diagonal, adds score, and finally frees the slot. Gravity-relative helpers
 * translate the grid's current orientation into fixed compass neighbours.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One MonoBehaviour per grid cell. Child objects are looked up by name ("OverlayEffect",
/// "BackgroundEffect", "LinkRenderer/Sprite", "Particle_TileDestroy", "Particle System", and the
/// SideRenderer_ children), so the prefab must keep those names.
/// </summary>
public class sc_Slot : MonoBehaviour
{

	/// <summary>
	/// Hidden slots are not playable. The three jelly values are layers that
	/// ManageJellySlotExplosion peels off, going Jelly_3, then Jelly_2, then Jelly_1, then Normal.
	/// </summary>
	public enum SlotType
	{
		Normal,
		Hidden,
		TemporaryUnhidden,
		Jelly_3,
		Jelly_2,
		Jelly_1
	}

	/// <summary>
	/// The column is stored in x and the row in y, as set by Initialize. Row 0 is placed at the top
	/// of the grid.
	/// </summary>
	private Vector2			gridCoords_	= new Vector2( );			
	public	Vector2			gridCoords
	{
		get { return gridCoords_; }
	}	

	/// <summary>
	/// Changed only through ChangeSlotType, which never stores TemporaryUnhidden.
	/// </summary>
	private SlotType 		slotType_;
	public SlotType 		slotType
	{
		get { return slotType_; }
	}

	public bool 			IsPlayable
	{
		get { return slotType != SlotType.Hidden; }
	}

	private sc_Grid			parentGrid_;
	public sc_Grid			parentGrid
	{
		get { return parentGrid_; }
	}		

	/// <summary>
	/// A null value means the slot is empty. Both AssignTile and SpawnTile set it, and ExplodeTile_
	/// clears it after destroying the tile.
	/// </summary>
	private sc_Tile			tile_;
	public sc_Tile			Tile
	{
		get { return tile_; }
	}

	/// <summary>
	/// Nulled by AssignTile on the tile's old slot when that tile lands on another slot.
	/// </summary>
	public sc_Tile			leavingTile;

	/// <summary>
	/// Set to a tile that is on its way here. AssignTile clears it on arrival. Line exploders use
	/// it to hit the incoming tile at its current slot while this slot is still empty.
	/// </summary>
	public sc_Tile			reservedFor;

	/// <summary>
	/// Copied into the tile by SpawnTile. When it equals LineXploder, AssignTile also applies it
	/// once to the next arriving non-Token tile, then resets it to Normal so that only one tile is
	/// converted.
	/// </summary>
	public sc_Tile.TileType spawningType;
	/// <summary>
	/// Copied into every tile created by SpawnTile.
	/// </summary>
	public int				spawningBombCountdown = 5;

	public bool				isEmpty
	{
		get { return tile_ == null; }
	}

	/// <summary>
	/// Indexed by (int)NeighbourDir, so entry 0 is N and entry 7 is NW. An entry stays null at the
	/// grid edge or until SetNeighbour fills it.
	/// </summary>
	private sc_Slot[]		neighbours_ = new sc_Slot[8];

	/// <summary>
	/// Clockwise compass order starting at N. GetDirectionRotation, GetOppositeDirection and the
	/// line-exploder masks all rely on this numbering.
	/// </summary>
	public enum NeighbourDir
	{
		N = 0, NE = 1,
		E = 2, SE = 3,
		S = 4, SW = 5,
		W = 6, NW = 7,
		Undefined = 8
	};

	/// <summary>
	/// Values for explodeType. NOSCORE destroys a tile without adding score or peeling jelly. BONUS
	/// and POWERUP also peel jelly from empty slots and give the fixed scores seen in ExplodeTile_.
	/// </summary>
	public const int		XPLODE_NOSCORE = -1;
	public const int		XPLODE_NORMAL = 0;
	public const int		XPLODE_BONUS = 1;
	public const int		XPLODE_POWERUP = 2;

	/// <summary>
	/// Seconds that ExplodeTile_ waits before destroying the tile. It is also the base for the
	/// short grid freeze.
	/// </summary>
	public const float		TILE_DESTROY_DELAY = 0.2f;

	/// <summary>
	/// Extra delay added for each step away from the exploder along a line-exploder blast. For
	/// example, the third slot out is exploded 0.2 s after the first.
	/// </summary>
	private const float		XPLODER_DELAY = 0.1f;

	/// <summary>
	/// Seconds the grid is frozen once a line exploder has gone off.
	/// </summary>
	public const float		FREEZE_TIME_AFTER_LINEXPLODER = 1.25f;

	private SpriteRenderer	overlayRenderer_;
	public SpriteRenderer	overlayRenderer
	{
		get { return overlayRenderer_; }
	}

	private SpriteRenderer	backgroundEffectRenderer;

	/// <summary>
	/// Assigned in Start. The property below also finds it lazily, so callers that run before Start
	/// still get the renderer.
	/// </summary>
	private SpriteRenderer	linkRenderer_;
	public SpriteRenderer	linkRenderer
	{
		get { 
			if( linkRenderer_ == null )
				linkRenderer_ = transform.Find( "LinkRenderer/Sprite" ).GetComponent<SpriteRenderer>( );

			return linkRenderer_;
		}	
	}

	private ParticleSystem	particle_tileDestroy;
	/// <summary>
	/// Sampled by Update with a timer from 0.1 to 1 to pulse the alpha of the glow behind a
	/// line-exploder tile.
	/// </summary>
	public AnimationCurve	flareEffectAlpha;
	private float			timer_flareEffect = 0;

	/// <summary>
	/// Counts Update frames while the slot is empty and no explosion coroutine is running.
	/// ExplodeTile_ resets it to 0 at its start and at its end.
	/// </summary>
	[HideInInspector]
	public int				framesSinceLastExplode;

	/// <summary>
	/// True from the moment ExplodeTile starts the coroutine until ExplodeTile_ finishes. It stops
	/// framesSinceLastExplode from counting during the delay.
	/// </summary>
	private bool			coRoutineRunning_ExplodeTiles = false;

	private sc_AudioDictionary		sounds_;
	public sc_AudioDictionary		Sounds 
	{ 
		get { if( sounds_ == null ) sounds_ = GetComponent<sc_AudioDictionary>( );
			  return sounds_;
			} 
	}

	/// <summary>
	/// Static, so one flag is shared by every slot. It alternates the respawn column between the
	/// left and right candidate whenever both are the same distance away.
	/// </summary>
	private static bool		spawnerSwitcher;

	/// <summary>
	/// Recoloured by ExplodeTile before each explosion. The code shown never plays it.
	/// </summary>
	private ParticleSystem	xplodeEffect;

	// Use this for initialization
	void Start ( )
	{

		// Every lookup here throws if the named child is missing, because GetComponent is called
		// on the Find result.
		xplodeEffect = transform.Find( "Particle System" ).GetComponent<ParticleSystem>( );
		overlayRenderer_ = transform.Find( "OverlayEffect" ).GetComponent<SpriteRenderer>( );
		backgroundEffectRenderer = transform.Find( "BackgroundEffect" ).GetComponent<SpriteRenderer>( );

		linkRenderer_ = transform.Find( "LinkRenderer/Sprite" ).GetComponent<SpriteRenderer>( );
		// The link sprite's parent is hidden until ShowLink turns it on.
		linkRenderer_.transform.parent.gameObject.SetActive( false );

		particle_tileDestroy = transform.Find( "Particle_TileDestroy" ).GetComponent<ParticleSystem>( );
	}

	/// <summary>
	/// Starts at -1 so that the first frame with a live tile differs from any real scale and always
	/// copies that scale to the overlay.
	/// </summary>
	private float lastTileScale_x = -1;
	private float lastTileScale_y = -1;

	void Update ( )
	{
		// The overlay follows the tile's scale only while the tile is alive. Once ExplodeTile
		// marks it dead, the else branch resets the overlay to scale 1.
		if( Tile != null && Tile.alive )
		{		
			// The overlay is updated only when the tile's scale changes, except for LineXploder
			// tiles, which are synced every frame.
			if( lastTileScale_x != Tile.transform.localScale.x || lastTileScale_y != Tile.transform.localScale.y || Tile.tileType == sc_Tile.TileType.LineXploder )
			{
				overlayRenderer_.gameObject.transform.localScale = Tile.transform.localScale;

				lastTileScale_x = Tile.transform.localScale.x;
				lastTileScale_y = Tile.transform.localScale.y;
			}

			if( Tile.tileType == sc_Tile.TileType.LineXploder )
			{
				// The timer advances 0.275 per second. From 0 it reaches 1 after about 3.6 s, then
				// wraps to 0.1, so later cycles last about 0.9 / 0.275 ≈ 3.3 s and never sample
				// the start of the curve again.
				timer_flareEffect += Time.deltaTime * 0.275f;
				if( timer_flareEffect >= 1.0f )
					timer_flareEffect = 0.1f;

				Color col = new Color( 1.0f, 1.0f, 1.0f, flareEffectAlpha.Evaluate( timer_flareEffect ) ); 
					backgroundEffectRenderer.color = col;
			}
		}
		else
		{
			// The null check covers Update running before Start has found the overlay.
			if( overlayRenderer_ != null )
				overlayRenderer_.gameObject.transform.localScale = Vector3.one;
		}


		// This advances only while the slot is empty and no explosion coroutine is pending.
		if( !coRoutineRunning_ExplodeTiles && tile_ == null )		
			framesSinceLastExplode++;
	}

	/// <summary>
	/// Parents the slot to the grid, places it at the centre of cell (coordinateX, coordinateY),
	/// and sizes its touch collider. It does not link neighbours; the caller must follow with
	/// SetNeighbour.
	/// </summary>
	public void Initialize( sc_Grid parentGrid, float size, int coordinateX, int coordinateY )
	{		
		gridCoords_ = new Vector2( coordinateX, coordinateY );

		parentGrid_ = parentGrid;
		if( transform.parent != parentGrid.transform )
			transform.SetParent( parentGrid.transform );

		// This centres the grid on its parent and adds half a cell, whether the width is even or
		// odd. For size 1 and width 5, column 0 lands at -2.5 + 0 + 0.5 = -2.0 and column 4 at
		// 2.0. For y, row 0 of height 5 lands at 2.5 - 0.5 = 2.0, the top row.
		float x = -(size * parentGrid.width * 0.5f) + (coordinateX) * size + (parentGrid.width % 2 == 0 ? size * 0.5f : size * 0.5f );
		float y = (size * parentGrid.height * 0.5f) - (coordinateY) * size - (parentGrid.height % 2 == 0 ? size * 0.5f : size * 0.5f );
		// Rounding to three decimals keeps slots on the same row or column at exactly equal
		// coordinates. The z value comes from the grid's world position but is applied as a local
		// position.
		transform.localPosition = new Vector3( (float) System.Math.Round( x, 3 ), (float) System.Math.Round( y, 3 ), parentGrid.transform.position.z );
		// The radius is 90% of half a cell; size 1 gives 0.45. This leaves a small gap between
		// neighbouring colliders.
		GetComponent<CircleCollider2D>( ).radius = size / 2.0f * 0.9f;
	}

	/// <summary>
	/// Undefined is ignored, and passing null clears the link. Links are one-way, so the grid must
	/// also set the reverse link on the other slot.
	/// </summary>
	public void SetNeighbour( NeighbourDir direction, sc_Slot slot )
	{
		if( direction != NeighbourDir.Undefined )
			neighbours_[(int)direction] = slot;
	}

	/// <summary>
	/// Returns null for Undefined and for any direction not yet linked.
	/// </summary>
	public sc_Slot GetNeighbour( NeighbourDir direction )
	{
		if( direction != NeighbourDir.Undefined )
			return neighbours_[(int)direction];
		else
			return null;
	}

	/// <summary>
	/// Checks the directions in enum order and returns the first whose neighbour equals the slot.
	/// </summary>
	public NeighbourDir GetDirectionTo( sc_Slot slot )
	{
		if( GetNeighbour( NeighbourDir.N  ) == slot )
			return NeighbourDir.N;
		if( GetNeighbour( NeighbourDir.NE ) == slot )
			return NeighbourDir.NE;
		if( GetNeighbour( NeighbourDir.E  ) == slot )
			return NeighbourDir.E;
		if( GetNeighbour( NeighbourDir.SE ) == slot )
			return NeighbourDir.SE;
		if( GetNeighbour( NeighbourDir.S  ) == slot )
			return NeighbourDir.S;
		if( GetNeighbour( NeighbourDir.SW ) == slot )
			return NeighbourDir.SW;
		if( GetNeighbour( NeighbourDir.W  ) == slot )
			return NeighbourDir.W;
		if( GetNeighbour( NeighbourDir.NW ) == slot )
			return NeighbourDir.NW;
		// The result is N when the slot is not adjacent. A null argument matches the first
		// direction with no neighbour, for example N on the top row.
		return NeighbourDir.N;
	}

	/// <summary>
	/// The floor is the neighbour that tiles fall toward under the grid's current orientation: S
	/// for North, N for South, E for West and W for East. Any other orientation value falls back to
	/// North's mapping.
	/// </summary>
	public sc_Slot GetFloorSlot( )
	{
		switch( parentGrid_.currentOrientation )
		{
		case sc_Grid.GridOrientation.North: return GetNeighbour( NeighbourDir.S );
		case sc_Grid.GridOrientation.South: return GetNeighbour( NeighbourDir.N );
		case sc_Grid.GridOrientation.West: return GetNeighbour( NeighbourDir.E );
		case sc_Grid.GridOrientation.East: return GetNeighbour( NeighbourDir.W );

		default: return GetNeighbour( NeighbourDir.S );
		}
	}

	/// <summary>
	/// These are the diagonal floor cells below-left and below-right relative to gravity. Each
	/// orientation uses the floor mapping turned by one 45-degree step.
	/// </summary>
	public sc_Slot GetFloorSlot_left( )
	{
		switch( parentGrid_.currentOrientation )
		{
		case sc_Grid.GridOrientation.North: return GetNeighbour( NeighbourDir.SW );
		case sc_Grid.GridOrientation.South: return GetNeighbour( NeighbourDir.NE );
		case sc_Grid.GridOrientation.West: return GetNeighbour( NeighbourDir.SE );
		case sc_Grid.GridOrientation.East: return GetNeighbour( NeighbourDir.NW );
			
		default: return GetNeighbour( NeighbourDir.SW );
		}
	}
	public sc_Slot GetFloorSlot_right( )
	{
		switch( parentGrid_.currentOrientation )
		{
		case sc_Grid.GridOrientation.North: return GetNeighbour( NeighbourDir.SE );
		case sc_Grid.GridOrientation.South: return GetNeighbour( NeighbourDir.NW );
		case sc_Grid.GridOrientation.West: return GetNeighbour( NeighbourDir.NE );
		case sc_Grid.GridOrientation.East: return GetNeighbour( NeighbourDir.SW );

		default: return GetNeighbour( NeighbourDir.SE );
		}
	}

	/// <summary>
	/// Left and right are taken relative to gravity. Under North they are W and E; under East, left
	/// becomes N and right S.
	/// </summary>
	public sc_Slot GetSideSlot_left( )
	{
		switch( parentGrid_.currentOrientation )
		{
		case sc_Grid.GridOrientation.North: return GetNeighbour( NeighbourDir.W );
		case sc_Grid.GridOrientation.South: return GetNeighbour( NeighbourDir.E );
		case sc_Grid.GridOrientation.West: return GetNeighbour( NeighbourDir.S );
		case sc_Grid.GridOrientation.East: return GetNeighbour( NeighbourDir.N );
			
		default: return GetNeighbour( NeighbourDir.W );
		}
	}
	public sc_Slot GetSideSlot_right( )
	{
		switch( parentGrid_.currentOrientation )
		{
		case sc_Grid.GridOrientation.North: return GetNeighbour( NeighbourDir.E );
		case sc_Grid.GridOrientation.South: return GetNeighbour( NeighbourDir.W );
		case sc_Grid.GridOrientation.West: return GetNeighbour( NeighbourDir.N );
		case sc_Grid.GridOrientation.East: return GetNeighbour( NeighbourDir.S );

		default: return GetNeighbour( NeighbourDir.E );
		}
	}

	/// <summary>
	/// The opposite of GetFloorSlot: the cell that tiles come from above under the current
	/// orientation.
	/// </summary>
	public sc_Slot GetCeilingSlot( )
	{
		switch( parentGrid_.currentOrientation )
		{
		case sc_Grid.GridOrientation.North: return GetNeighbour( NeighbourDir.N );
		case sc_Grid.GridOrientation.South: return GetNeighbour( NeighbourDir.S );
		case sc_Grid.GridOrientation.West: return GetNeighbour( NeighbourDir.W );
		case sc_Grid.GridOrientation.East: return GetNeighbour( NeighbourDir.E );

		default: return GetNeighbour( NeighbourDir.N );
		}
	}

	/// <summary>
	/// Searches the other slot's neighbour array for this slot, so the result depends on that
	/// slot's links, not this one's. The slot must not be null.
	/// </summary>
	public bool isNeighbourOf( sc_Slot slot )
	{
		if( slot.GetNeighbour( NeighbourDir.N  ) == this ||
			slot.GetNeighbour( NeighbourDir.NE ) == this ||
			slot.GetNeighbour( NeighbourDir.E  ) == this ||
			slot.GetNeighbour( NeighbourDir.SE ) == this ||
			slot.GetNeighbour( NeighbourDir.S  ) == this ||
			slot.GetNeighbour( NeighbourDir.SW ) == this ||
			slot.GetNeighbour( NeighbourDir.W  ) == this ||
			slot.GetNeighbour( NeighbourDir.NW ) == this )
			return true;
		else
			return false;
	}

	/// <summary>
	/// Places a newly created tile directly in this slot without movement. Unlike AssignTile, it
	/// does not clear reservedFor or touch the grid's moving-tile list.
	/// </summary>
	public void SpawnTile( sc_Tile tile )
	{
		tile.Slot = this;

		tile_ = tile;
		tile.transform.SetParent( transform );
		tile.transform.localPosition = Vector3.zero;

		// SetTileType runs after the countdown is copied, so the tile's type setup sees the slot's
		// countdown value.
		tile.bombCountDown = spawningBombCountdown;
		tile.SetTileType( spawningType );

		// Rock tiles get their destruction effects created up front, hidden, for
		// RockDestroyEffect_GoOff to reveal later.
		if( tile.isRock )
			RockDestroyEffect_Instantiate( );
	}

	/// <summary>
	/// Entry point for destroying this slot's tile. It only acts on a live tile of a destructible
	/// type. Locked padlocks break only to XPLODE_BONUS, and any other tile type is left alive. The
	/// real removal happens TILE_DESTROY_DELAY + additionalDelay seconds later in ExplodeTile_.
	/// </summary>
	public void ExplodeTile( float additionalDelay = 0, int explodeType = 0 )
	{
		if( Tile != null && Tile.alive )
		{
			if( xplodeEffect != null )
			{
				// XPLODE_NOSCORE and any unlisted value fall into the default branch and get the
				// normal colour.
				switch( explodeType )
				{
				default:
				case XPLODE_NORMAL:
				{
					if( sc_SpriteToScreenSize.spriteRenderer != null )
						xplodeEffect.startColor = sc_SpriteToScreenSize.spriteRenderer.color;
					break;
				}
			
				case XPLODE_BONUS:   xplodeEffect.startColor = new Color( 253/255.0f, 137/255.0f, 38/255.0f ); break;
				case XPLODE_POWERUP: xplodeEffect.startColor = new Color( 253/255.0f, 137/255.0f, 38/255.0f ); break;
				}
			}
				
			// Types not listed here keep their tile. Because the colour above is set before this
			// check, the effect colour can still change.
			if( 
				Tile.tileType == sc_Tile.TileType.Normal || 
				Tile.tileType == sc_Tile.TileType.Rock_1 ||
				Tile.tileType == sc_Tile.TileType.LineXploder ||
				Tile.tileType == sc_Tile.TileType.Padlock_unlocked ||
				Tile.tileType == sc_Tile.TileType.Bomb || 
				Tile.tileType == sc_Tile.TileType.DoubleLetter ||
				( Tile.tileType == sc_Tile.TileType.Padlock_locked && explodeType == XPLODE_BONUS )
			)
			{				
				// Marking the tile dead first makes any later call from a crossing blast in the
				// same frame skip this tile, so it is destroyed and scored only once.
				Tile.alive = false;

				// Only an immediate explosion animates here. A delayed one, such as a slot further
				// along a line-exploder blast, gets no animation call from this method.
				if( additionalDelay == 0 )
					Tile.AnimationExplode( 0 );		

				// The flag must be set before StartCoroutine. The coroutine runs synchronously up
				// to its first yield, and Update must see the slot as busy.
				coRoutineRunning_ExplodeTiles = true;
				StartCoroutine( ExplodeTile_( additionalDelay, explodeType ) );

				// Jelly is peeled at the moment of the call, not after the delay.
				ManageJellySlotExplosion( explodeType );

				// Only a non-rock explosion chips the four orthogonal neighbours that hold rocks.
				// Diagonal rocks are not damaged.
				if( !Tile.isRock )
				{
					if( GetNeighbour( NeighbourDir.N ) != null )
						if( GetNeighbour( NeighbourDir.N ).Tile != null && GetNeighbour( NeighbourDir.N ).Tile.isRock )
							GetNeighbour( NeighbourDir.N ).Tile.DamageRock( );

					if( GetNeighbour( NeighbourDir.E ) != null )
						if( GetNeighbour( NeighbourDir.E ).Tile != null && GetNeighbour( NeighbourDir.E ).Tile.isRock )
							GetNeighbour( NeighbourDir.E ).Tile.DamageRock( );

					if( GetNeighbour( NeighbourDir.S ) != null )
						if( GetNeighbour( NeighbourDir.S ).Tile != null && GetNeighbour( NeighbourDir.S ).Tile.isRock )
							GetNeighbour( NeighbourDir.S ).Tile.DamageRock( );

					if( GetNeighbour( NeighbourDir.W ) != null )
						if( GetNeighbour( NeighbourDir.W ).Tile != null && GetNeighbour( NeighbourDir.W ).Tile.isRock )
							GetNeighbour( NeighbourDir.W ).Tile.DamageRock( );
				}
			}
		}
		else if( Tile == null )
		{
			// An empty slot has no tile to destroy, but bonus and power-up blasts still peel its
			// jelly layer. Normal and no-score explosions do nothing here.
			if( explodeType == XPLODE_BONUS || explodeType == XPLODE_POWERUP )
				ManageJellySlotExplosion( explodeType );
		}
	}

	/// <summary>
	/// Registers the tile as being destroyed, waits, refills a column, handles line-exploder
	/// chaining and the grid freeze, adds score, and then destroys the tile and empties the slot.
	/// tile_ must still be the same tile when the wait ends, because everything after the yield
	/// uses it.
	/// </summary>
	public IEnumerator ExplodeTile_( float additionalDelay = 0, int explodeType = 0 )
	{
		// Paired with DeRegisterDestroyTile at the end of this method.
		parentGrid_.RegisterDestroyTile( tile_ );

		framesSinceLastExplode = 0;

		// The column choice and everything after it run only after this wait.
		yield return new WaitForSeconds( TILE_DESTROY_DELAY + additionalDelay );
		
		// This picks the line that gravity runs along. Under North or South it uses the x column
		// and the grid width; under East or West it uses the y row and the grid height.
		int orientationDependantCoordinate = ( parentGrid_.currentOrientation == sc_Grid.GridOrientation.North || parentGrid_.currentOrientation == sc_Grid.GridOrientation.South ) ? (int) gridCoords.x : (int) gridCoords.y;
		int orientationDependantSize = ( parentGrid_.currentOrientation == sc_Grid.GridOrientation.North || parentGrid_.currentOrientation == sc_Grid.GridOrientation.South ) ? parentGrid_.width : parentGrid_.height;

		// The slot's own line is refilled when it has an enabled respawner. Otherwise the nearest
		// enabled one on either side is used.
		if( parentGrid_.IsRewpawnerEnabled( orientationDependantCoordinate ) )
		{
			parentGrid_.RespawnTileOnColumn( orientationDependantCoordinate, WordsHelper.GetRandomChar( ), parentGrid_.currentOrientation );
		}
		else
		{
			// These start at the slot's own index, which is already known to be disabled, so the
			// scans below never return a zero distance.
			int closestIndex_left		= orientationDependantCoordinate;
			int closestIndex_right		= orientationDependantCoordinate;
			
			bool found = false;
			// Scans from this index down to 0, stopping at the first enabled respawner.
			for( int l = closestIndex_left; l >= 0 && !found; l-- )
			{
				if( parentGrid_.IsRewpawnerEnabled( l ) )
				{
					closestIndex_left = l;
					found = true;
				}
			}
			// int.MaxValue marks "none on this side". The distance then becomes int.MaxValue -
			// index, which loses every comparison and does not overflow for non-negative indices.
			if( !found ) closestIndex_left = int.MaxValue;
			
			found = false;
			// Scans from this index up to size - 1. After this loop, found describes only the
			// right side.
			for( int r = closestIndex_right; r < orientationDependantSize && !found; r++ )
			{
				if( parentGrid_.IsRewpawnerEnabled( r ) )
				{
					closestIndex_right = r;
					found = true;
				}
			}
			// For example, with index 3 and respawners enabled at 1 and 6, the left distance is 2
			// and the right distance 3, so the left one (1) is used.
			if( !found ) closestIndex_right = int.MaxValue;
			
			

			// Equal distances mean either that both sides found a respawner at the same distance,
			// or that neither side found one (both are int.MaxValue). The else branches tell these
			// apart with found.
			if( Mathf.Abs( orientationDependantCoordinate - closestIndex_left ) != Mathf.Abs( orientationDependantCoordinate - closestIndex_right ) )
			{
				if( Mathf.Abs( orientationDependantCoordinate - closestIndex_left ) < Mathf.Abs( orientationDependantCoordinate - closestIndex_right ) )
				{
					if( parentGrid_.IsRewpawnerEnabled( closestIndex_left ) )				
					{
						parentGrid_.RespawnTileOnColumn( closestIndex_left, WordsHelper.GetRandomChar( ), parentGrid_.currentOrientation );
					}
				}
				else
				{
					if( parentGrid_.IsRewpawnerEnabled( closestIndex_right ) )				
					{
						parentGrid_.RespawnTileOnColumn( closestIndex_right, WordsHelper.GetRandomChar( ), parentGrid_.currentOrientation );
					}
				}
			}
			else if( found )
			{
				// For a tie, such as index 3 with respawners at 1 and 5, the static flag
				// alternates sides between calls across all slots.
				if( spawnerSwitcher && parentGrid_.IsRewpawnerEnabled( closestIndex_left ) )				
				{
					parentGrid_.RespawnTileOnColumn( closestIndex_left, WordsHelper.GetRandomChar( ), parentGrid_.currentOrientation );
				}
				else if( parentGrid_.IsRewpawnerEnabled( closestIndex_right ) )				
				{
					parentGrid_.RespawnTileOnColumn( closestIndex_right, WordsHelper.GetRandomChar( ), parentGrid_.currentOrientation );
				}

				// The toggle happens on every tie, even if the chosen side's respawner was
				// disabled in the meantime.
				spawnerSwitcher = !spawnerSwitcher;
			}
			else
			{	//fallback di sicurezza
				parentGrid_.RespawnTileOnColumn( 0, WordsHelper.GetRandomChar( ), parentGrid_.currentOrientation );
			}

		}

		// A line exploder destroys every slot along one line through this slot, in both
		// directions. The axis comes from tile_.xploderDir as set in AssignTile, read together
		// with the grid orientation.
		if( tile_.tileType == sc_Tile.TileType.LineXploder )
		{
			float totalDelay = 0.0f;
			
			SoundsManager.PlayEffect( SoundsDictionary.XPLODER );

			GameObject fx =  null;
			// Reuses the first inactive pooled effect. The loop condition stops at the first
			// match, so only one is recycled.
			for( int i = 0; fx == null && i < parentGrid.LineExploder_Pool.transform.childCount; i++ )
				if( !parentGrid.LineExploder_Pool.transform.GetChild( i ).gameObject.activeSelf ) 
				{	
					fx = parentGrid.LineExploder_Pool.transform.GetChild( i ).gameObject;
					fx.GetComponent<SpecialTiles_lineXploder_fx_new>( ).Recycle( transform.position );
				}
			// When the pool is exhausted, a fresh effect is created under the effect canvas and is
			// never added to the pool here.
			if( fx == null )
			{
				fx = (GameObject) Instantiate( parentGrid.LineExploder, transform.position, Quaternion.identity );
				fx.transform.SetParent( parentGrid.effectCanvas.transform );
			}
			float delay = 0.0f;

			NeighbourDir rot = tile_.xploderDir;
			// AssignTile stores N or E the other way round under East or West orientation. Pairing
			// rot with the orientation here undoes that swap. For example, an N/S input word gives
			// N under North or South and E under East or West, and both choose this vertical
			// branch.
			if( rot == NeighbourDir.N && ( parentGrid.currentOrientation == sc_Grid.GridOrientation.North || parentGrid.currentOrientation == sc_Grid.GridOrientation.South ) ||
				rot == NeighbourDir.E && ( parentGrid.currentOrientation == sc_Grid.GridOrientation.West || parentGrid.currentOrientation == sc_Grid.GridOrientation.East ) )
			{
				sc_Slot currentSlot = GetNeighbour( NeighbourDir.N );


				// Each step records the slot's letter with MatchManager before the tile is
				// changed. A non-rock tile is exploded as BONUS, a rock is damaged once, and an
				// empty slot whose reserved tile has a Slot set explodes that tile at its current
				// position.
				while( currentSlot != null )
				{
					if( MatchManager.Instance != null && currentSlot.Tile != null )
						MatchManager.Instance.ElaborateSentenceToFind( currentSlot.Tile.Character );

					if( currentSlot.Tile != null && !currentSlot.Tile.isRock )
						currentSlot.ExplodeTile( delay, XPLODE_BONUS );
					else if( currentSlot.Tile != null && currentSlot.Tile.isRock )
						currentSlot.Tile.DamageRock( );
					else if( currentSlot.reservedFor != null && currentSlot.reservedFor.Slot != null )
						currentSlot.reservedFor.Slot.ExplodeTile( delay, XPLODE_BONUS );
					
					// The walk continues until the grid edge. Blocked or hidden slots do not stop
					// it as long as they are linked.
					currentSlot = currentSlot.GetNeighbour( NeighbourDir.N );
					delay += XPLODER_DELAY;
					totalDelay += XPLODER_DELAY;
				}
				
				// The delay restarts for the opposite arm, so both halves of the line spread
				// outward at the same pace from this slot.
				delay = 0.0f;
				
				currentSlot = GetNeighbour( NeighbourDir.S );
				while( currentSlot != null )
				{
					if( MatchManager.Instance != null && currentSlot.Tile != null )
						MatchManager.Instance.ElaborateSentenceToFind( currentSlot.Tile.Character );
					
					if( currentSlot.Tile != null && !currentSlot.Tile.isRock )
						currentSlot.ExplodeTile( delay, XPLODE_BONUS );
					else if( currentSlot.Tile != null && currentSlot.Tile.isRock )
						currentSlot.Tile.DamageRock( );
					else if( currentSlot.reservedFor != null && currentSlot.reservedFor.Slot != null )
						currentSlot.reservedFor.Slot.ExplodeTile( delay, XPLODE_BONUS );
					
					currentSlot = currentSlot.GetNeighbour( NeighbourDir.S );
					delay += XPLODER_DELAY;
					totalDelay += XPLODER_DELAY;
				}

				// The eight flags are true at positions 0 and 4, matching N and S in
				// NeighbourDir's numbering. The other branches set positions 2 and 6 (E and W), 1
				// and 5 (NE and SW), or 3 and 7 (SE and NW).
				fx.GetComponent<SpecialTiles_lineXploder_fx_new>( ).SetMask( true, false, false, false, true, false, false, false );

			}
			else if( rot == NeighbourDir.E && ( parentGrid.currentOrientation == sc_Grid.GridOrientation.North || parentGrid.currentOrientation == sc_Grid.GridOrientation.South ) ||
				  	 rot == NeighbourDir.N && ( parentGrid.currentOrientation == sc_Grid.GridOrientation.West || parentGrid.currentOrientation == sc_Grid.GridOrientation.East ) )
			{
				
				// This horizontal branch walks E and then W, using the same per-slot rules as the
				// vertical branch.
				sc_Slot currentSlot = GetNeighbour( NeighbourDir.E );
				
				while( currentSlot != null )
				{
					if( MatchManager.Instance != null && currentSlot.Tile != null )
						MatchManager.Instance.ElaborateSentenceToFind( currentSlot.Tile.Character );
					
					if( currentSlot.Tile != null && !currentSlot.Tile.isRock )
						currentSlot.ExplodeTile( delay, XPLODE_BONUS );
					else if( currentSlot.Tile != null && currentSlot.Tile.isRock )
						currentSlot.Tile.DamageRock( );
					else if( currentSlot.reservedFor != null && currentSlot.reservedFor.Slot != null )
						currentSlot.reservedFor.Slot.ExplodeTile( delay, XPLODE_BONUS );
					
					currentSlot = currentSlot.GetNeighbour( NeighbourDir.E );
					delay += XPLODER_DELAY;
					totalDelay += 0.09f;
				}
				
				delay = 0.0f;
				
				currentSlot = GetNeighbour( NeighbourDir.W );
				while( currentSlot != null )
				{
					if( MatchManager.Instance != null && currentSlot.Tile != null )
						MatchManager.Instance.ElaborateSentenceToFind( currentSlot.Tile.Character );
					
					if( currentSlot.Tile != null && !currentSlot.Tile.isRock )
						currentSlot.ExplodeTile( delay, XPLODE_BONUS );
					else if( currentSlot.Tile != null && currentSlot.Tile.isRock )
						currentSlot.Tile.DamageRock( );
					else if( currentSlot.reservedFor != null && currentSlot.reservedFor.Slot != null )
						currentSlot.reservedFor.Slot.ExplodeTile( delay, XPLODE_BONUS );
					
					currentSlot = currentSlot.GetNeighbour( NeighbourDir.W );
					delay += XPLODER_DELAY;
					totalDelay += 0.09f;
				}

				fx.GetComponent<SpecialTiles_lineXploder_fx_new>( ).SetMask( false, false, true, false, false, false, true, false );
			}
			else if( rot == NeighbourDir.NE && ( parentGrid.currentOrientation == sc_Grid.GridOrientation.North || parentGrid.currentOrientation == sc_Grid.GridOrientation.South ) ||
					 rot == NeighbourDir.NW && ( parentGrid.currentOrientation == sc_Grid.GridOrientation.West || parentGrid.currentOrientation == sc_Grid.GridOrientation.East ) )
			{
				// This branch covers the NE–SW diagonal. A NE/SW input word reaches it as NE under
				// North or South, or as NW under East or West.
				sc_Slot currentSlot = GetNeighbour( NeighbourDir.NE );
				
				while( currentSlot != null )
				{
					if( MatchManager.Instance != null && currentSlot.Tile != null )
						MatchManager.Instance.ElaborateSentenceToFind( currentSlot.Tile.Character );
					
					if( currentSlot.Tile != null && !currentSlot.Tile.isRock )
						currentSlot.ExplodeTile( delay, XPLODE_BONUS );
					else if( currentSlot.Tile != null && currentSlot.Tile.isRock )
						currentSlot.Tile.DamageRock( );
					else if( currentSlot.reservedFor != null && currentSlot.reservedFor.Slot != null )
						currentSlot.reservedFor.Slot.ExplodeTile( delay, XPLODE_BONUS );
					
					currentSlot = currentSlot.GetNeighbour( NeighbourDir.NE );
					delay += XPLODER_DELAY;
					totalDelay += XPLODER_DELAY;
				}
				
				delay = 0.0f;
				
				currentSlot = GetNeighbour( NeighbourDir.SW );
				while( currentSlot != null )
				{
					if( MatchManager.Instance != null && currentSlot.Tile != null )
						MatchManager.Instance.ElaborateSentenceToFind( currentSlot.Tile.Character );
					
					if( currentSlot.Tile != null && !currentSlot.Tile.isRock )
						currentSlot.ExplodeTile( delay, XPLODE_BONUS );
					else if( currentSlot.Tile != null && currentSlot.Tile.isRock )
						currentSlot.Tile.DamageRock( );
					else if( currentSlot.reservedFor != null && currentSlot.reservedFor.Slot != null )
						currentSlot.reservedFor.Slot.ExplodeTile( delay, XPLODE_BONUS );
					
					currentSlot = currentSlot.GetNeighbour( NeighbourDir.SW );
					delay += XPLODER_DELAY;
					totalDelay += XPLODER_DELAY;
				}

				fx.GetComponent<SpecialTiles_lineXploder_fx_new>( ).SetMask( false, true, false, false, false, true, false, false );
			}
			else if( rot == NeighbourDir.NW && ( parentGrid.currentOrientation == sc_Grid.GridOrientation.North || parentGrid.currentOrientation == sc_Grid.GridOrientation.South ) ||
					 rot == NeighbourDir.NE && ( parentGrid.currentOrientation == sc_Grid.GridOrientation.West || parentGrid.currentOrientation == sc_Grid.GridOrientation.East ) )
			{				
				// This branch covers the NW–SE diagonal. Here the delay is reset after the SE
				// start slot is fetched, which gives the same result as resetting it before.
				sc_Slot currentSlot = GetNeighbour( NeighbourDir.NW );
				
				while( currentSlot != null )
				{
					if( MatchManager.Instance != null && currentSlot.Tile != null )
						MatchManager.Instance.ElaborateSentenceToFind( currentSlot.Tile.Character );
					
					if( currentSlot.Tile != null && !currentSlot.Tile.isRock )
						currentSlot.ExplodeTile( delay, XPLODE_BONUS );
					else if( currentSlot.Tile != null && currentSlot.Tile.isRock )
						currentSlot.Tile.DamageRock( );
					else if( currentSlot.reservedFor != null && currentSlot.reservedFor.Slot != null )
						currentSlot.reservedFor.Slot.ExplodeTile( delay, XPLODE_BONUS );
					
					currentSlot = currentSlot.GetNeighbour( NeighbourDir.NW );
					delay += XPLODER_DELAY;
					totalDelay += XPLODER_DELAY;
				}
				
				currentSlot = GetNeighbour( NeighbourDir.SE );

				delay = 0.0f;
				
				while( currentSlot != null )
				{
					if( MatchManager.Instance != null && currentSlot.Tile != null )
						MatchManager.Instance.ElaborateSentenceToFind( currentSlot.Tile.Character );
					
					if( currentSlot.Tile != null && !currentSlot.Tile.isRock )
						currentSlot.ExplodeTile( delay, XPLODE_BONUS );
					else if( currentSlot.Tile != null && currentSlot.Tile.isRock )
						currentSlot.Tile.DamageRock( );
					else if( currentSlot.reservedFor != null && currentSlot.reservedFor.Slot != null )
						currentSlot.reservedFor.Slot.ExplodeTile( delay, XPLODE_BONUS );
					
					currentSlot = currentSlot.GetNeighbour( NeighbourDir.SE );
					delay += XPLODER_DELAY;
					totalDelay += XPLODER_DELAY;
				}

				fx.GetComponent<SpecialTiles_lineXploder_fx_new>( ).SetMask( false, false, false, true, false, false, false, true );
			}

			// This freeze starts right away, even though the chained explosions along the line are
			// still pending on their own delays.
			parentGrid_.FreezeMap( FREEZE_TIME_AFTER_LINEXPLODER );
		}
		else
		{
			// A plain explosion freezes the grid for 0.2 - 0.06 = 0.14 s, unless a freeze is
			// already running, so a longer line-exploder freeze is not shortened.
			if( parentGrid_.currentStatus != sc_Grid.Status.Frozen )
				parentGrid_.FreezeMap( TILE_DESTROY_DELAY - 0.06f );

		}

		// NOSCORE explosions skip scoring and the score popup entirely.
		if( explodeType != XPLODE_NOSCORE )
		{
			// Add score according to type of explode
			int scoreToAdd = 0;
			// Without a MatchManager, scoreToAdd stays 0, so no popup appears either.
			if( MatchManager.Instance != null )
			{
				// Rocks are neither counted as destroyed tiles nor scored, but jelly and the
				// destroy effects still apply to them.
				if( !tile_.isRock )
				{
					MatchManager.Instance.Scores.tilesDestroyed++;

					switch( explodeType )
					{
					case( XPLODE_NORMAL ):	scoreToAdd = sc_Tile.TILE_DESTROY_BASE_SCORE; break;
					// Any explodeType other than the three listed scores 0 and shows no popup.
					case( XPLODE_BONUS ): 	scoreToAdd = 250; break;
					case( XPLODE_POWERUP ): scoreToAdd = 270; break;
					}
				}

				MatchManager.Instance.Scores.score += scoreToAdd;
			}
			
			if( scoreToAdd > 0 )
			{
				GameObject fx = null;
				// Uses the same pool pattern as the line-exploder effect. Only the first inactive
				// child is recycled.
				for( int i = 0; fx == null && i < parentGrid.ScoreFX_Pool.transform.childCount; i++ )
					if( !parentGrid.ScoreFX_Pool.transform.GetChild( i ).gameObject.activeSelf ) 
					{	
						fx = parentGrid.ScoreFX_Pool.transform.GetChild( i ).gameObject;
						fx.GetComponent<Score_fx>( ).Recycle(  transform.position );
					}
				// A freshly loaded popup is put on the UI layer and parented to the effect canvas,
				// and it is not added to the pool.
				if( fx ==  null )
				{
					fx = Instantiate<GameObject>( Resources.Load<GameObject>( "Prefabs/Game Elements/Effects/Score_fx" ) );
					fx.layer = LayerMask.NameToLayer( "UI" );
					fx.transform.position = transform.position;
					fx.transform.rotation = Quaternion.identity;
					fx.transform.SetParent( parentGrid_.effectCanvas.transform );
				}
				
				// Scale and sibling order are reset for both recycled and new popups. Moving it to
				// the last sibling draws it above the earlier popups.
				fx.transform.localScale = Vector3.one * 0.01f;
				fx.transform.SetAsLastSibling( );
				fx.GetComponent<Score_fx>( ).Go( scoreToAdd, explodeType );

				// Only BONUS popups have BouncyScale enabled here. A recycled popup keeps whatever
				// state that component already had.
				if( explodeType == XPLODE_BONUS )
				{
					fx.GetComponent<BouncyScale>( ).enabled = true;
				}
			}
		}

		// This final block always runs, whatever the explode type.
		particle_tileDestroy.Play( );
		backgroundEffectRenderer.enabled = false;
		overlayRenderer_.sortingOrder = 2;


		// Deregistering happens before the tile is destroyed and the slot cleared, which closes
		// the RegisterDestroyTile from the start of the coroutine.
		parentGrid_.DeRegisterDestroyTile( Tile );
		tile_.DestroyTile( false );		
		tile_ = null;		

		// The counter is reset again so that the empty-slot frame count starts from the moment the
		// tile is actually gone.
		framesSinceLastExplode = 0;
		coRoutineRunning_ExplodeTiles = false;
	}

	/// <summary>
	/// Completes a tile's move into this slot. It clears the reservation, removes the tile from the
	/// grid's moving list, and reparents the tile without resetting its local position. A null tile
	/// simply empties the slot and the reservation.
	/// </summary>
	public void AssignTile( sc_Tile tile )
	{
		tile_ = tile;
		reservedFor = null;

		// This is also called with a null tile. The guard on the next line applies only to the
		// code below it.
		parentGrid_.DeRegisterMovingTile( tile );	

		if( tile != null )
		{
			// The old slot is read before tile.Slot is overwritten; otherwise its leavingTile
			// could not be cleared.
			if( tile.Slot != null )
				tile.Slot.leavingTile = null;

			tile.Slot = this;
			tile.transform.SetParent( transform );

			// This converts the arriving tile into a line exploder when the slot was told to spawn
			// one. The direction comes from the last word entered, so that the blast runs along
			// that word's axis.
			if( spawningType == sc_Tile.TileType.LineXploder && tile.tileType != sc_Tile.TileType.Token )
			{
				tile.SetTileType( spawningType );
				tile.XploderDirection = GetOrientationDependantDirection( WordBuffer.lastWordInputDirection, parentGrid_.currentOrientation );

				// Opposite input directions give the same axis. N and S map to xploderDir N under
				// North or South, and to E under East or West, where the overlay is turned 0
				// instead of 90 degrees.
				switch( WordBuffer.lastWordInputDirection )
				{
				case NeighbourDir.N:
				case NeighbourDir.S:
					if( parentGrid_.currentOrientation == sc_Grid.GridOrientation.North || parentGrid_.currentOrientation == sc_Grid.GridOrientation.South )
					{
						tile.SetOverlayRotation( 90.0f ); 
						tile.xploderDir = NeighbourDir.N;
					}
					else
					{
						tile.SetOverlayRotation( 0.0f );
						tile.xploderDir = NeighbourDir.E;
					}
					break;
				case NeighbourDir.E:
				case NeighbourDir.W:
					if( parentGrid_.currentOrientation == sc_Grid.GridOrientation.North || parentGrid_.currentOrientation == sc_Grid.GridOrientation.South )
					{
						tile.SetOverlayRotation( 0.0f );
						tile.xploderDir = NeighbourDir.E;
					}
					else
					{
						tile.SetOverlayRotation( 90.0f );
						tile.xploderDir = NeighbourDir.N;
					}
					break;
				
				case NeighbourDir.NE:
				case NeighbourDir.SW:
					if( parentGrid_.currentOrientation == sc_Grid.GridOrientation.North || parentGrid_.currentOrientation == sc_Grid.GridOrientation.South )
					{
						tile.SetOverlayRotation( 45.0f );
						tile.xploderDir = NeighbourDir.NE;
					}
					else
					{
						tile.SetOverlayRotation( -45.0f );
						tile.xploderDir = NeighbourDir.NW;
					}
					break;

				case NeighbourDir.SE:
				case NeighbourDir.NW:
					if( parentGrid_.currentOrientation == sc_Grid.GridOrientation.North || parentGrid_.currentOrientation == sc_Grid.GridOrientation.South )
					{
						tile.SetOverlayRotation( 135.0f, true );
						tile.xploderDir = NeighbourDir.NW;
					}
					else
					{
						tile.SetOverlayRotation( -135.0f, true );
						tile.xploderDir = NeighbourDir.NE;
					}
					break;
				}

				// Resetting here makes the pending conversion apply to a single tile.
				spawningType = sc_Tile.TileType.Normal;
			}

			// The glow is kept only for LineXploder tiles, so a tile of another type arriving in
			// this slot turns it off.
			if( tile.tileType == sc_Tile.TileType.LineXploder )
			{
				backgroundEffectRenderer.enabled = true;
				backgroundEffectRenderer.sprite = sc_SpriteAtlas.GetSprite( "bagliore_bonus" );
			}
			else
			{
				backgroundEffectRenderer.enabled = false;
			}

			tile.RestoreSortingOrder( true );
		}

		// With a Pro licence, the tile is static-batched under the grid's GameObject.
		if( Application.HasProLicense( ) && tile != null )
			StaticBatchingUtility.Combine( new GameObject[]{ tile.gameObject }, parentGrid.gameObject );
	}

	/// <summary>
	/// Stores the new type and refreshes the jelly visuals. TemporaryUnhidden is never stored, so
	/// that call only redraws the visuals for the current type.
	/// </summary>
	public void ChangeSlotType( SlotType slotType )
	{
		if( slotType != SlotType.TemporaryUnhidden )
			slotType_ = slotType;

		// The lazy lookups allow this to run before Start, for example while a level is being
		// built.
		if( overlayRenderer_ == null )
			overlayRenderer_ = transform.Find( "OverlayEffect" ).GetComponent<SpriteRenderer>( );


		if( backgroundEffectRenderer == null )
			backgroundEffectRenderer = transform.Find( "BackgroundEffect" ).GetComponent<SpriteRenderer>( );
		
		// The switch reads the stored type, not the argument, which is why TemporaryUnhidden takes
		// effect only as a redraw.
		switch( this.slotType )
		{
		case( SlotType.Jelly_3 ): 
			overlayRenderer_.enabled = true;

			backgroundEffectRenderer.enabled = true;

			overlayRenderer_.sprite = sc_SpriteAtlas.GetSprite( "Gelatina3" ); 
			break;
		case( SlotType.Jelly_2 ): 
			overlayRenderer_.enabled = true;

			backgroundEffectRenderer.enabled = true;

			overlayRenderer_.sprite = sc_SpriteAtlas.GetSprite( "Gelatina2" ); 
			break;
		case( SlotType.Jelly_1 ): 
			overlayRenderer_.enabled = true; 

			backgroundEffectRenderer.enabled = true;

			overlayRenderer_.sprite = sc_SpriteAtlas.GetSprite( "Gelatina1" ); 
			break;

		// Normal, Hidden and any other type hide both the overlay and the background glow.
		default: 
			overlayRenderer_.enabled = false;

			backgroundEffectRenderer.enabled = false;

			break;
		}
	}

	/// <summary>
	/// Removes one jelly layer. An empty slot always loses a layer; a slot with a tile loses one
	/// only when the tile is not a rock and the explosion is not NOSCORE. Each layer removed counts
	/// one tilesDestroyed_jelly and spawns a tinted effect.
	/// </summary>
	private void ManageJellySlotExplosion( int explodeType )
	{
		switch( slotType )
		{
		case( sc_Slot.SlotType.Jelly_3 ):
		{
			// For example, a Jelly_3 slot becomes Jelly_2 here, and two more qualifying explosions
			// take it to Jelly_1 and then Normal.
			if( Tile == null || ( !Tile.isRock && explodeType != XPLODE_NOSCORE ) )
			{
				ChangeSlotType( sc_Slot.SlotType.Jelly_2 );
			
				if( MatchManager.Instance != null )
					MatchManager.Instance.Scores.tilesDestroyed_jelly++;
			
				// The effect is placed 0.2 world units to the left of the slot, reusing
				// TILE_DESTROY_DELAY as a distance, and turned to the grid's orientation.
				GameObject fx = Instantiate( Resources.Load<GameObject>( "Prefabs/Game Elements/Effects/Jelly_destroy_fx" ), transform.position + Vector3.left * sc_Slot.TILE_DESTROY_DELAY, sc_Grid.GetRotationFromOrientation_quaternion( parentGrid.currentOrientation ) ) as GameObject;
				fx.GetComponent<Jelly_destroy_fx>( ).color = new Color( 231/255.0f, 127/255.0f, 139/255.0f, 255/255.0f );
				SoundsManager.PlayEffect( SoundsDictionary.TILE_DESTRUCTION_JELLY );
			}
		}
			break;

		case( sc_Slot.SlotType.Jelly_2 ):
		{
			if( Tile == null || ( !Tile.isRock && explodeType != XPLODE_NOSCORE ) )
			{
				ChangeSlotType( sc_Slot.SlotType.Jelly_1 );
				
				if( MatchManager.Instance != null )
					MatchManager.Instance.Scores.tilesDestroyed_jelly++;
				
				GameObject fx = Instantiate( Resources.Load<GameObject>( "Prefabs/Game Elements/Effects/Jelly_destroy_fx" ), transform.position + Vector3.left * sc_Slot.TILE_DESTROY_DELAY, sc_Grid.GetRotationFromOrientation_quaternion( parentGrid.currentOrientation ) ) as GameObject;
				fx.GetComponent<Jelly_destroy_fx>( ).color = new Color( 255/255.0f, 164/255.0f, 128/255.0f, 255/255.0f );
				SoundsManager.PlayEffect( SoundsDictionary.TILE_DESTRUCTION_JELLY );
			}
		}
			break;

		case( sc_Slot.SlotType.Jelly_1 ):
		{
			if( Tile == null || ( !Tile.isRock && explodeType != XPLODE_NOSCORE ) )
			{
			
				if( MatchManager.Instance != null )
					MatchManager.Instance.Scores.tilesDestroyed_jelly++;
			
				GameObject fx = Instantiate( Resources.Load<GameObject>( "Prefabs/Game Elements/Effects/Jelly_destroy_fx" ), transform.position + Vector3.left * sc_Slot.TILE_DESTROY_DELAY, sc_Grid.GetRotationFromOrientation_quaternion( parentGrid.currentOrientation ) ) as GameObject;
				fx.GetComponent<Jelly_destroy_fx>( ).color = new Color( 255/255.0f, 229/255.0f, 149/255.0f, 255/255.0f );
				SoundsManager.PlayEffect( SoundsDictionary.TILE_DESTRUCTION_JELLY );

				// On the last layer, the type change comes after the effect and sound, and the
				// slot returns to Normal.
				ChangeSlotType( sc_Slot.SlotType.Normal );
			}
		}
			break;



		}
	}


	/// <summary>
	/// Enables exactly one of the four side renderers and hides the other three.
	/// </summary>
	public void EnableSideSprites( sc_Grid.GridOrientation direction )
	{
		switch( direction )
		{
		case sc_Grid.GridOrientation.North: 
			transform.FindChild( "SideRenderer_North" ).GetComponent<SpriteRenderer>( ).enabled = true; 

			transform.FindChild( "SideRenderer_South" ).GetComponent<SpriteRenderer>( ).enabled = false; 
			transform.FindChild( "SideRenderer_East"  ).GetComponent<SpriteRenderer>( ).enabled = false; 
			transform.FindChild( "SideRenderer_West"  ).GetComponent<SpriteRenderer>( ).enabled = false; 

			break;

		case sc_Grid.GridOrientation.South: 
			transform.FindChild( "SideRenderer_South" ).GetComponent<SpriteRenderer>( ).enabled = true; 

			transform.FindChild( "SideRenderer_North" ).GetComponent<SpriteRenderer>( ).enabled = false; 
			transform.FindChild( "SideRenderer_East"  ).GetComponent<SpriteRenderer>( ).enabled = false; 
			transform.FindChild( "SideRenderer_West"  ).GetComponent<SpriteRenderer>( ).enabled = false; 

			break;

		case sc_Grid.GridOrientation.East: 
			transform.FindChild( "SideRenderer_East"  ).GetComponent<SpriteRenderer>( ).enabled = true; 

			transform.FindChild( "SideRenderer_West"  ).GetComponent<SpriteRenderer>( ).enabled = false; 
			transform.FindChild( "SideRenderer_North" ).GetComponent<SpriteRenderer>( ).enabled = false; 
			transform.FindChild( "SideRenderer_South" ).GetComponent<SpriteRenderer>( ).enabled = false; 

			break;

		case sc_Grid.GridOrientation.West: 
			transform.FindChild( "SideRenderer_West"  ).GetComponent<SpriteRenderer>( ).enabled = true; 

			transform.FindChild( "SideRenderer_North" ).GetComponent<SpriteRenderer>( ).enabled = false; 
			transform.FindChild( "SideRenderer_South" ).GetComponent<SpriteRenderer>( ).enabled = false; 
			transform.FindChild( "SideRenderer_East"  ).GetComponent<SpriteRenderer>( ).enabled = false; 

			break;
		}
	}
	/// <summary>
	/// The child name is built from the enum name, so the children must be named "SideRenderer_"
	/// followed by North, South, East or West. A null sprite just hides that side.
	/// </summary>
	public void ChangeSideSprite( sc_Grid.GridOrientation direction, Sprite sprite = null, float rotation = 0 )
	{
		if( sprite != null )
		{
			// The rotation is set in world space about the z axis.
			transform.FindChild( "SideRenderer_" + direction.ToString( ) ).GetComponent<SpriteRenderer>( ).enabled = true; 
			transform.FindChild( "SideRenderer_" + direction.ToString( ) ).GetComponent<SpriteRenderer>( ).sprite  = sprite; 
			transform.FindChild( "SideRenderer_" + direction.ToString( ) ).transform.rotation = Quaternion.AngleAxis( rotation, Vector3.forward );
		}
		else
		{
			transform.FindChild( "SideRenderer_" + direction ).GetComponent<SpriteRenderer>( ).enabled = false; 
		}
	}

	/// <summary>
	/// Uses the field set in Start, not the lazy property, so this must not be called before Start.
	/// </summary>
	public void ShowLink( NeighbourDir direction, Color color )
	{
		linkRenderer_.color = color;
		// Rotating about Vector3.back turns the sprite clockwise for positive angles, so
		// GetDirectionRotation's E gives 90 degrees.
		linkRenderer_.transform.parent.rotation = Quaternion.AngleAxis( GetDirectionRotation( direction ), Vector3.back );
		linkRenderer_.transform.parent.gameObject.SetActive( true );
	}

	/// <summary>
	/// Hides the link if one exists; it is harmless to call on a slot that never showed a link.
	/// </summary>
	public void HideLink( )
	{
		if( linkRenderer_ != null && linkRenderer_.transform.parent != null && linkRenderer_.transform.parent.gameObject != null )
			linkRenderer_.transform.parent.gameObject.SetActive( false );
	}

	/// <summary>
	/// Creates three hidden effect children named fx_rock_1 to fx_rock_3, which
	/// RockDestroyEffect_GoOff later finds by name. Each call adds another set.
	/// </summary>
	public void RockDestroyEffect_Instantiate( )
	{
		GameObject fx = Instantiate<GameObject>( Resources.Load<GameObject>( "Prefabs/Game Elements/Effects/Rock_destroy_fx" ) );
		fx.transform.parent = transform;
		fx.name = "fx_rock_1";
		fx.transform.position = transform.position;
		fx.gameObject.SetActive( false );
		
		fx = Instantiate<GameObject>( Resources.Load<GameObject>( "Prefabs/Game Elements/Effects/Rock_Smoke_fx" ) );
		fx.transform.parent = transform;
		fx.name = "fx_rock_2";
		fx.transform.position = transform.position;
		fx.gameObject.SetActive( false );
		
		fx = Instantiate<GameObject>( Resources.Load<GameObject>( "Prefabs/Game Elements/Effects/Particles_RockDust" ) );
		fx.transform.parent = transform;
		fx.name = "fx_rock_3";
		fx.transform.position = transform.position;
		fx.gameObject.SetActive( false );

		// A rock slot never shows the line-exploder glow behind it.
		backgroundEffectRenderer.enabled = false;
	}

	/// <summary>
	/// Needs RockDestroyEffect_Instantiate to have run first; otherwise Find returns null and this
	/// throws. Only effects 1 and 3 are turned to match the grid orientation.
	/// </summary>
	public void RockDestroyEffect_GoOff( )
	{
		transform.Find( "fx_rock_1" ).transform.rotation = sc_Grid.GetRotationFromOrientation_quaternion( parentGrid.currentOrientation );
		transform.Find( "fx_rock_1" ).gameObject.SetActive( true );
		transform.Find( "fx_rock_2" ).gameObject.SetActive( true );
		transform.Find( "fx_rock_3" ).transform.rotation = sc_Grid.GetRotationFromOrientation_quaternion( parentGrid.currentOrientation );
		transform.Find( "fx_rock_3" ).gameObject.SetActive( true );
	}

	/* Static Methods */

	public static SlotType InterpretMapFile( char slotIdentifier, out sc_Tile.TileType spawnType )
	{
		// This maps a map-file character to a spawn tile type and a slot type in two independent
		// steps. For example, '5' gives spawn type Rock_2 and slot type Normal, and '2' gives
		// spawn type Normal and slot type Jelly_2.
		switch( slotIdentifier )
		{
		case( '6' ): spawnType = sc_Tile.TileType.Rock_3;	break;
		case( '5' ): spawnType = sc_Tile.TileType.Rock_2;	break;
		case( '4' ): spawnType = sc_Tile.TileType.Rock_1;	break;
		default:     spawnType = sc_Tile.TileType.Normal;	break;
		}
		// Rock digits fall to the default case and give a Normal slot. So do unknown characters,
		// which also get spawn type Normal.
		switch( slotIdentifier )
		{
		case( '0' ): 	return SlotType.Normal;

		case( '3' ): 	return SlotType.Jelly_3;
		case( '2' ): 	return SlotType.Jelly_2;
		case( '1' ): 	return SlotType.Jelly_1;

		case( 'H' ): 	return SlotType.Hidden;

		default:		return SlotType.Normal;
		}
	}

	/// <summary>
	/// Adds four steps in the enum's clockwise order, for example NE (1) becomes SW (5). Undefined
	/// stays Undefined.
	/// </summary>
	public static NeighbourDir GetOppositeDirection( NeighbourDir dir )
	{
		switch( dir )
		{
		case( NeighbourDir.N ):  return NeighbourDir.S;
		case( NeighbourDir.NE ): return NeighbourDir.SW;
		case( NeighbourDir.E ):  return NeighbourDir.W;
		case( NeighbourDir.SE ): return NeighbourDir.NW;
		case( NeighbourDir.S ):  return NeighbourDir.N;
		case( NeighbourDir.SW ): return NeighbourDir.NE;
		case( NeighbourDir.W ):  return NeighbourDir.E;
		case( NeighbourDir.NW ): return NeighbourDir.SE;

		default: return NeighbourDir.Undefined;
		}
	}

	/// <summary>
	/// This returns the direction index times 45 degrees clockwise from N; for example SW (5) gives
	/// 225. Undefined gives 0.
	/// </summary>
	public static float GetDirectionRotation( NeighbourDir dir )
	{
		switch( dir )
		{
		case( NeighbourDir.N ):  return 0;
		case( NeighbourDir.NE ): return 45;
		case( NeighbourDir.E ):  return 90;
		case( NeighbourDir.SE ): return 135;
		case( NeighbourDir.S ):  return 180;
		case( NeighbourDir.SW ): return 225;
		case( NeighbourDir.W ):  return 270;
		case( NeighbourDir.NW ): return 315;
			
		default: return 0;
		}
	}

	/// <summary>
	/// Rotates a grid-relative direction into compass terms for the given orientation. North leaves
	/// it unchanged. East adds two steps, so N becomes E and NE becomes SE. South adds four steps,
	/// and West adds six, so N becomes W.
	/// </summary>
	public static NeighbourDir GetOrientationDependantDirection( NeighbourDir dir, sc_Grid.GridOrientation orientation )
	{
		switch( orientation )
		{
		case( sc_Grid.GridOrientation.North ):
		{
			switch( dir )
			{
			case( NeighbourDir.N ):  return NeighbourDir.N;
			case( NeighbourDir.NE ): return NeighbourDir.NE;
			case( NeighbourDir.E ):  return NeighbourDir.E;
			case( NeighbourDir.SE ): return NeighbourDir.SE;
			case( NeighbourDir.S ):  return NeighbourDir.S;
			case( NeighbourDir.SW ): return NeighbourDir.SW;
			case( NeighbourDir.W ):  return NeighbourDir.W;
			case( NeighbourDir.NW ): return NeighbourDir.NW;
				
			default: return NeighbourDir.N;
			}
		}
			
		case( sc_Grid.GridOrientation.East ):
		{
			switch( dir )
			{
			case( NeighbourDir.N ):  return NeighbourDir.E;
			case( NeighbourDir.NE ): return NeighbourDir.SE;
			case( NeighbourDir.E ):  return NeighbourDir.S;
			case( NeighbourDir.SE ): return NeighbourDir.SW;
			case( NeighbourDir.S ):  return NeighbourDir.W;
			case( NeighbourDir.SW ): return NeighbourDir.NW;
			case( NeighbourDir.W ):  return NeighbourDir.N;
			case( NeighbourDir.NW ): return NeighbourDir.NE;
				
			default: return NeighbourDir.N;
			}
		}
			
		case( sc_Grid.GridOrientation.South ):
		{
			switch( dir )
			{
			case( NeighbourDir.N ):  return NeighbourDir.S;
			case( NeighbourDir.NE ): return NeighbourDir.SW;
			case( NeighbourDir.E ):  return NeighbourDir.W;
			case( NeighbourDir.SE ): return NeighbourDir.NW;
			case( NeighbourDir.S ):  return NeighbourDir.N;
			case( NeighbourDir.SW ): return NeighbourDir.NE;
			case( NeighbourDir.W ):  return NeighbourDir.E;
			case( NeighbourDir.NW ): return NeighbourDir.SE;
				
			default: return NeighbourDir.N;
			}
		}
			
		case( sc_Grid.GridOrientation.West ):
		{
			switch( dir )
			{
			case( NeighbourDir.N ):  return NeighbourDir.W;
			case( NeighbourDir.NE ): return NeighbourDir.NW;
			case( NeighbourDir.E ):  return NeighbourDir.N;
			case( NeighbourDir.SE ): return NeighbourDir.NE;
			case( NeighbourDir.S ):  return NeighbourDir.E;
			case( NeighbourDir.SW ): return NeighbourDir.SE;
			case( NeighbourDir.W ):  return NeighbourDir.S;
			case( NeighbourDir.NW ): return NeighbourDir.SW;
				
			default: return NeighbourDir.N;
			}
		}
		}
		
		// Reached only for an orientation value outside the four cases. Inside each case,
		// Undefined maps to N instead.
		return NeighbourDir.Undefined;
	}

}
