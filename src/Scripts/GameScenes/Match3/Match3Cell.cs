/*
 * Represents one square of the match-three board as a Unity component that keeps the brick sprite
 * on it, plus optional lock, stone overlay, selection frame and coin sprites, and tells the shared
 * Match3Field which moves the square allows. The field and scene drive it through Select/Unselect,
 * FallBrick, SwapBrick and DestroyBrick. Destruction happens in two phases: DestroyBrick only
 * flags the brick and starts animations, and Update finishes the work once an animation callback
 * has set IsBrickDestroy and any requested wait has run out. Finishing a destruction feeds the
 * artifact meters, counts down stones, may open the puzzle or chest ending, moves the path
 * character and starts the caving delay. Static members such as TimeHint, art1Press and
 * ArtefactGrow are shared by every cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class Match3Cell : ChangeListener
{
	public bool IsSelected;
	public bool IsBorder;
	public bool IsClosed;
	public bool IsHome = false;
	public bool IsPulse = false;
	public bool IsFall = false;

	/// <summary>
	/// Marks a cell whose stone overlay spawns a coin each time a stone is broken while other
	/// stones remain.
	/// </summary>
	public bool IsMonet = false;
	/// <summary>
	/// One-shot request for a coin: Update consumes it when this cell's brick finishes being
	/// destroyed, unless the match has ended.
	/// </summary>
	public bool IsMonetEmptyAddit = false;
	/// <summary>
	/// Set by the coin help dialog; Update disables the scene until the dialog finishes, then
	/// clears this field so it subscribes only once.
	/// </summary>
	private Dialog dlgMonet;
	/// <summary>
	/// Numerator of the artifact meter growth: each matching brick adds ArtefactGrow /
	/// ArtefactPower[slot] to the meter's y scale.
	/// </summary>
	public static float ArtefactGrow = 10;
	private Sprite mSurpriseSprite;
	private Sprite iconMonet;
	/// <summary>
	/// Roll from CreateMonet that picks the coin kind and its reward. It stays -1 until the first
	/// roll.
	/// </summary>
	private int randomSelectMonet = -1;
	/// <summary>
	/// True when the cell is the start, a middle point or the end of the character's path.
	/// </summary>
	public bool IsPointOnWay
	{
		get
		{
			return IsStartWayPoint || IsWayPoint || IsEndWayPoint;
		}
	}
	public bool IsStartWayPoint;
	public bool IsWayPoint;
	public bool IsEndWayPoint;
	public bool IsPointOnWayVisited;
	/// <summary>
	/// Shared across all cells. When set, the next successful Select hides its frame and flash,
	/// then clears the flag, so it affects exactly one selection.
	/// </summary>
	public static bool art1Press=false;
	/// <summary>
	/// Shared count of destroyed plain bricks. Every time it passes 20 it resets and the up panel's
	/// time is decremented once, so the time drops once per 21 destroyed bricks.
	/// </summary>
	public static int TimeHint;

	/// <summary>
	/// A cell counts as locked with either one or two lock layers left.
	/// </summary>
	public bool IsLocked
	{
		get
		{
			return IsLockedOnce || IsLockedTwo;
		}
	}

	/// <summary>
	/// Countdown that starts when a brick is removed. The cell is not a caving destination until it
	/// reaches zero.
	/// </summary>
	public float mCavingTime;
	public bool mCavingTick;
	/// <summary>
	/// Seconds left until the lock sprite replays its blink animation. It is re-rolled between 1
	/// and 5 after each blink.
	/// </summary>
	private float BlinkTime;
	public bool IsLockedOnce;
	public bool IsLockedTwo;
	public bool CheckUpLocked;

	public bool IsCharacter;

	/// <summary>
	/// Set by a finished position, color or scale animation while IsBrickNeedDestroy is set. Update
	/// waits for it before removing the brick.
	/// </summary>
	public bool IsBrickDestroy;
	public bool IsBrickNeedDestroy;

	#region fields & properties

	/// <summary>
	/// Extra delay, counted down in Update, between the brick becoming ready and its final removal.
	/// Set only by DestroyBrick(float).
	/// </summary>
	private float BrickDestroyTime;
	/// <summary>
	/// Tells Update to swap the lock sprite for the one-lock graphics after a double lock lost a
	/// layer.
	/// </summary>
	private bool mNeedChangeLoc = false;
	/// <summary>
	/// Tells Update to play the lock removal animation and decrement the field's closed cell count.
	/// </summary>
	private bool mNeedDestroyLoc = false;
	/// <summary>
	/// Board that owns this cell. It is set only by Create and used for neighbour lookups, sprite
	/// sets and scene access.
	/// </summary>
	private Match3Field Field;

	public Ship ship;
	public Sprite LockSprite;
	public bool LockedKrash;
	public Sprite SelectMarker;
	public Sprite AdditionalSprite;
	public Sprite FlushSprite;
	public int FieldX;
	public int FieldY;
	/// <summary>
	/// Age of the current coin in seconds. It drives the pulse, stop and shrink stages in Update.
	/// </summary>
	private float monetTime;
	/// <summary>
	/// Stage of the coin's timed sequence: 0 idle, 1 pulsing, 2 pulse stopped, 3 shrinking. Each
	/// stage runs once.
	/// </summary>
	private int monetStep;
	private int monetStep2;
	/// <summary>
	/// Last coin that was clicked, kept so the same coin cannot be collected twice.
	/// </summary>
	private Sprite takenMonet;
	/// <summary>
	/// One counter per artifact slot, starting at zero, indexed the same way as FillScore's index.
	/// </summary>
	private List<int> BricksCount = new List<int>(new int[5]);

	public Sprite mBackImage;
	public Sprite BackImage
	{
		get { return mBackImage; }
		set { mBackImage = value; }
	}

	/// <summary>
	/// Background is drawn only when a back image exists and the cell is playable.
	/// </summary>
	public bool BackEnabled
	{
		get { return BackImage != null && !(IsBorder || IsClosed); }
	}

	public Sprite mBrick;
	/// <summary>
	/// Every assigned brick gets this cell's change listeners, so any finished animation of a brick
	/// pending destruction marks it ready for Update.
	/// </summary>
	public Sprite Brick
	{
		get { return mBrick; }
		set
		{
			mBrick = value;
			if (mBrick != null)
			{
				mBrick.OnPositionFinish = PositionChangeFinish;
				mBrick.OnColorFinish = ColorChangeFinish;
				mBrick.OnScaleFinish = ScaleChangeFinish;
			}
		}
	}

	#region change listeners

	public void PositionChangeFinish()
	{
		if (IsBrickNeedDestroy)
		{
			IsBrickDestroy=true;
		}
	}

	public void ColorChangeFinish()
	{
		if (IsBrickNeedDestroy)
		{
			IsBrickDestroy=true;
		}
	}

	public void ScaleChangeFinish()
	{
		if (IsBrickNeedDestroy)
		{
			IsBrickDestroy=true;
		}
	}

	/// <summary>
	/// Bombs are excluded here and handled by BrickPlayBomb, so a caller can animate plain bricks
	/// and bombs separately.
	/// </summary>
	public void BrickPlayAnim(ChangeType chType)
	{
		if (BrickType > 0 && BrickType != Match3Field.BombType)
		{
			mBrick.Play(chType);
		}
	}

	public void BrickPlayBomb(ChangeType chType)
	{
		if (BrickType > 0 && BrickType == Match3Field.BombType)
		{
			mBrick.Play(chType);
		}
	}

	/// <summary>
	/// Hit test against the cell's screen rectangle, with Position taken as the top-left corner and
	/// y growing upward. It returns true only when all four nested bounds hold.
	/// </summary>
	public bool MouseOver()
	{	
		if (GameRoot.MousePosition.x >= Position.x)
		if (GameRoot.MousePosition.x - Position.x <= Match3Field.ElementsHeight)
		if (GameRoot.MousePosition.y <= Position.y)
		if (Position.y - GameRoot.MousePosition.y <= Match3Field.ElementsWidth)
		return true;	
		return false;
	}

	public void BrickStopAnim()
	{
		if (BrickType > 0 && BrickType != Match3Field.BombType)
		{
			mBrick.Stop(false);
		}
	}

	#endregion

	/// <summary>
	/// Reports 0 (empty) whenever there is no brick sprite or the cell is a border or closed,
	/// whatever value was stored. Callers must read the type before clearing Brick.
	/// </summary>
	public int BrickType
	{
		get
		{
			if (mBrick == null)
			{
				return 0;
			}

			if (IsBorder || IsClosed)
			{
				return 0;
			}

			return mBrickType;
		}
		set { mBrickType = value; }
	}

	private int mBrickType;

	/// <summary>
	/// A cell can give its brick to a falling move only when the brick is at rest, not being
	/// destroyed and not held by a lock.
	/// </summary>
	public bool IsCanvingSrc
	{
		get
		{
			return BrickType > 0 && !Brick.IsPositionChanged
					&& !IsBrickNeedDestroy 
					&& !IsLocked;
		}
	}

	/// <summary>
	/// A cell can receive a falling brick only when it is empty, playable, unlocked, free of the
	/// character and past its caving delay.
	/// </summary>
	public bool IsCavingDst
	{
		get
		{
			return BrickType == 0 && !IsBorder && !IsClosed && !IsLocked
					&& !IsCharacter
					&& mCavingTime <= 0;
		}
	}

	public bool IsPositionCahged
	{
		get { return Brick != null && Brick.IsPositionChanged; }
	}

	public bool IsSelectable
	{
		get { return !IsBorder && !IsClosed && !IsPositionCahged && !IsBrickNeedDestroy; }
	}

	/// <summary>
	/// Checks only the four orthogonal neighbours. Field.Cell may return null at the board edges,
	/// so each neighbour is null-checked.
	/// </summary>
	public bool IsCharacterNeighbor
	{
		get
		{
			Match3Cell cell;
			cell = Field.Cell(FieldX, FieldY - 1);
			if (cell != null && cell.IsCharacter) return true;

			cell = Field.Cell(FieldX - 1, FieldY);
			if (cell != null && cell.IsCharacter) return true;

			cell = Field.Cell(FieldX, FieldY + 1);
			if (cell != null && cell.IsCharacter) return true;

			cell = Field.Cell(FieldX + 1, FieldY);
			if (cell != null && cell.IsCharacter) return true;

			return false;
		}
	}

	/// <summary>
	/// Returns false without changes if the cell is already selected, meaning a frame already
	/// exists. Otherwise it needs a brick and a selectable cell. Any earlier flash sprite is
	/// destroyed before a new one is made.
	/// </summary>
	public bool Select(bool playSound)
	{
		if (SelectMarker != null) return false;
		if (BrickType > 0 && IsSelectable)
		{
			SelectMarker = Sprite.Create(gameObject, Field.ElementsSet, "Frame");
			SelectMarker.Depth = GameRoot.AdditLeyer;
			SelectMarker.Position = Field.CellScreenCoord(FieldX, FieldY, GameRoot.AdditLeyer);
			SelectMarker.Play(ChangeType.StartToEndCicled);
			if(FlushSprite!=null)FlushSprite.DestroyImmediate();
			FlushSprite = Sprite.Create(gameObject, Field.ElementsSet, "grad");

			// A pending artifact press gives an invisible selection: zero-scale frame and a
			// transparent flash. The flag is then consumed.
			if(!art1Press)
			{
			SelectMarker.Scale = new Vector3(1f, 1f, 1f);
				FlushSprite.Scale = new Vector3(1.33f, 1.33f, 1f);
			}
		else
			{
			SelectMarker.Scale = new Vector3(0, 0, 0);	
				FlushSprite.ChangeColor(new Color(0, 0, 0, 0), 0f, ChangeType.StartToEnd);
				art1Press=false;
			}
			// The flash follows the background image, so BackImage must be set on any cell that
			// can be selected.
			FlushSprite.Position = new Vector3(BackImage.Position.x,BackImage.Position.y,0);
			FlushSprite.Depth = MaxDepth;

			if (playSound)
			{
				GameRoot.SoundSystem.PlaySound("vydelili_obekt");
			}
			
			IsSelected = true;

			return true;
		}

		return false;
	}
	/// <summary>
	/// Shows a one-shot pulsing highlight without a frame and does nothing while a flash sprite is
	/// already held. It still marks the cell selected.
	/// </summary>
	public void Flush()
	{
		if (FlushSprite != null)return;

		FlushSprite = Sprite.Create(gameObject,Field.ElementsSet,"grad");
		IsSelected=true;
		FlushSprite.Scale=new Vector3(1.33f,1.33f,1f);
		// The gradient plays forward and back once, then its sprite is destroyed over one second.
		FlushSprite.ChangeFrame(0,0,1f,ChangeType.PingPong).OnFinish+=delegate 
		{
			FlushSprite.Destroy(1f);
		};
		FlushSprite.Position=Position;
		FlushSprite.Depth = MaxDepth-5;
	}

	/// <summary>
	/// Acts only when a selection frame exists, so a highlight from Flush alone is not cleared
	/// here.
	/// </summary>
	public void Unselect()
	{

		if (SelectMarker != null)
		{
			SelectMarker.Stop(true);
			SelectMarker.DestroyImmediate();
			FlushSprite.DestroyImmediate();
			SelectMarker = null;
			IsSelected = false;
		}
	}

	/// <summary>
	/// Moves the brick sprite, its type and its transform parent to the destination. IsFall stays
	/// true on this cell until the 0.15 s slide finishes.
	/// </summary>
	public void FallBrick(ref Match3Cell destination)
	{
		IsFall = true;

		Brick.ChangePosition(Position, destination.Position, 0.15f,
			ChangeType.StartToEnd).OnFinish += delegate
			{
				IsFall = false;
			};

		// The type is copied while this cell still has its brick. After Brick is cleared, the
		// getter would return 0.
		destination.Brick = Brick;
		destination.BrickType = BrickType;
		Brick.transform.parent = destination.gameObject.transform;
		Brick = null;
		BrickType = 0;
	}

	/// <summary>
	/// Both cells must hold bricks. The two sprites slide past each other in 0.1 s, then sprites
	/// and types are exchanged and each transform is reparented to its new cell.
	/// </summary>
	public void SwapBrick(ref Match3Cell destination)
	{
		Brick.ChangePosition(Position, destination.Position, 0.1f, ChangeType.StartToEnd);
		destination.Brick.ChangePosition(destination.Position, Position, 0.1f, ChangeType.StartToEnd);
		Sprite destinationBrick = destination.Brick;
		destination.Brick = Brick;
		Brick = destinationBrick;
		int destinationType = destination.BrickType;
		destination.BrickType = BrickType;
		BrickType = destinationType;

		Brick.gameObject.transform.parent = gameObject.transform;
		destination.Brick.gameObject.transform.parent = destination.gameObject.transform;
	}

	/// <summary>
	/// The parameterless overload resets BrickDestroyTime to zero, so the wait has to be stored
	/// after the call. Example: DestroyBrick(0.3f) keeps the brick for 0.3 s after it is ready.
	/// </summary>
	public void DestroyBrick(float wait)
	{
		DestroyBrick();
		BrickDestroyTime = wait;
	}

	/// <summary>
	/// Entry point for removing a brick. It ignores cells without a brick and bricks already
	/// pending. A lock absorbs the hit instead of the brick: two layers become one, and one layer
	/// is removed. In both cases the brick survives and Update plays the lock graphics.
	/// </summary>
	public void DestroyBrick()
	{
		if (Brick == null || IsBrickNeedDestroy)
			return;
		
		BrickDestroyTime = 0;
		
		if (IsLockedTwo)
		{
			LockSprite.Play(ChangeType.StartToEnd);
			IsLockedTwo = false;
			IsLockedOnce = true;
			//anim play
			mNeedChangeLoc = true;
			return;
		}
		if (IsLockedOnce)
		{
			if (LockSprite != null)
			{
				LockSprite.Play(ChangeType.StartToEnd);
			}

			IsLockedTwo = false;
			IsLockedOnce = false;
			//anim play
			mNeedDestroyLoc = true;
			return;
		}
		
		// From here the brick is really destroyed. IsFall stays true for 0.4 s so the cell is
		// treated as busy during the pop animation.
		IsFall = true;
		IsBrickDestroy = false;
		IsBrickNeedDestroy = true;

		TimeBomb.Create(GameRoot.Instance.gameObject, 0.4f).OnTime += delegate
		{
			IsFall = false;
		};

		Brick.ChangeScale(Brick.Scale, new Vector3(1.3f, 1.3f, 1.3f), 0.2f, ChangeType.StartToEnd);
		Brick.ChangeScale(Brick.Scale, new Vector3(0f, 0f, 1f), 0.2f, ChangeType.StartToEnd);
		Brick.ChangeAngles(Brick.Angles, new Vector3(0f, 0f, 360f), 0.2f, 0.4f, ChangeType.StartToEnd);

		Brick.ChangeColor(Brick.MainColor, new Color(1f, 1f, 1f, 1f), 0.4f, ChangeType.StartToEnd);
		// A negative count is first raised to 1 before the increment. For example, -3 becomes 2.
		if (Match3Scene.ElementsCount < 0) Match3Scene.ElementsCount=1;
		Match3Scene.ElementsCount++;

        TimeHint++;
		if (TimeHint > 20) 
		{
			TimeHint=0;
			UpPanel.DecrementTime();
		}

	}
	#endregion

	#region unity calls

	/// <summary>
	/// Runs the caving countdown and the pending lock animations every frame. It finishes brick
	/// destruction, runs the coin timeline and keeps panels disabled while the ship or the coin
	/// dialog is open.
	/// </summary>
	void Update()
	{
		if (mCavingTick)
		{
			mCavingTime -= Time.deltaTime;
			if (mCavingTime <= 0)
			{
				mCavingTick = false;
			}
		}

		// Any open options window clears the selection.
		if (Field.Scene.mDownPanel.optWnd != null)
		{
			Unselect();
		}

		// When the inherited changer update returns false, everything below is skipped for this
		// frame, including brick removal.
		if (!UpdateChanger())
			return;

		// A brick with no position animation running is snapped to its cell's screen coordinate.
		if (BrickType > 0 && mBrick.PositionKey == null)
		{
			mBrick.Position = Field.CellScreenCoord(FieldX, FieldY, 0);
		}

		// Second-to-first lock transition: the removal animation plays once, then the idle
		// one-lock graphics loop.
		if (mNeedChangeLoc && LockSprite != null)
		{
			LockSprite.Destroy(0f);
			LockSprite = Sprite.Create(gameObject, Field.ElementsSet, "Lock2");
			LockSprite.Scale = new Vector3(1, 1, 1);
			LockSprite.Depth = GameRoot.AdditLeyer;
			LockSprite.Position = Field.CellScreenCoord(FieldX, FieldY, GameRoot.AdditLeyer);
			LockSprite.Play(ChangeType.StartToEnd).OnFinish += delegate
			{
				LockSprite.Destroy(0f);
				LockSprite = Sprite.Create(gameObject, Field.ElementsSet, "Lock1Idle");
				LockSprite.Scale = new Vector3(1, 1, 1);
				LockSprite.Depth = GameRoot.AdditLeyer;

				LockSprite.Position = Field.CellScreenCoord(FieldX, FieldY, GameRoot.AdditLeyer);

				LockSprite.Play(ChangeType.StartToEndCicled);
			};
			mNeedChangeLoc = false;
			GameRoot.SoundSystem.PlaySound("yakor");
		}

		// The last lock layer is gone. Its animation plays and destroys the sprite, and the
		// field's count of closed cells drops by one.
		if (mNeedDestroyLoc && LockSprite != null)
		{
			LockSprite.Destroy(0f);
			LockSprite = Sprite.Create(gameObject, Field.ElementsSet, "Lock1");
			LockSprite.Scale = new Vector3(1, 1, 1);
			LockSprite.Depth = GameRoot.AdditLeyer;

			LockSprite.Position = Field.CellScreenCoord(FieldX, FieldY, GameRoot.AdditLeyer);
			LockSprite.Play(ChangeType.StartToEnd).OnFinish += delegate
			{
				LockSprite.Destroy(0f);
				LockSprite = null;
			};
			mNeedDestroyLoc = false;

			GameRoot.SoundSystem.PlaySound("yakor");
			Field.NumClosedCell--;
		}

		if (LockSprite != null)
		{
			BlinkTime -= Time.deltaTime;
			if (BlinkTime <= 0)
			{
				BlinkTime = Tools.Randomize.Float(1, 5);
				LockSprite.Play(ChangeType.StartToEnd);
			}
		}

		// Final removal waits for four things: a pending flag, a real brick, no movement, and an
		// animation having reported completion.
		if (IsBrickNeedDestroy && BrickType > 0 && !mBrick.IsPositionChanged && IsBrickDestroy)
		{
			if (!Field.Scene.IsM3End)
			{
				// The coin request is consumed before the wait check, so it fires once even while
				// the removal is still delayed.
				if (IsMonetEmptyAddit) 
				{
					IsMonetEmptyAddit=false;

					CreateMonet();
					
				}
			}

			// Returns every frame until the requested wait has run out. The brick stays visible in
			// the meantime.
			if (BrickDestroyTime > 0)
			{
				BrickDestroyTime -= Time.deltaTime;
				return;
			}

			// Bombs skip artifact filling and hand their board position to Match3Effects.
			if(BrickType==Match3Field.BombType)
			{
				Match3Effects.NeedBombEffect=true;
				Match3Effects.BombEffectX = FieldX;
				Match3Effects.BombEffectY = FieldY;
				GameRoot.SoundSystem.PlaySound("Vulkan");
			}
			else
			if (Match3Effects.IsDestroyRandom == false)							// проверка на собранную фигуру или на эффект активированного артефата 2
			{
				for (int iArt = 0; iArt < 5; iArt++)								// цикл по определению арефактов
				{
					// Only artifact slots the current profile owns are filled, and brick type n
					// feeds slot n-1.
					if (GameRoot.Profiles.Current.Artefacts[iArt])					// проверка на установленные артефакты
					{
						if (BrickType == iArt + 1)									// в случае если тип фигуры соответствует артефакту попадаем
						{
							var scl=DownPanelM3.ArtefactSprite[iArt].Scale;
							// Meter growth example: with a y scale of 0.5, ArtefactGrow 10 and
							// power 40, the new y is 0.5 + 0.25 = 0.75.
							Vector3 artScale= new Vector3(1,scl.y+(ArtefactGrow/DownPanelM3.ArtefactPower[iArt]),1);

							// At 0.85 the meter is capped and the artifact becomes usable, and
							// from then on no flying brick is sent to it.
							if (artScale.y >= 0.85f) 
							{
								artScale.y=0.85f;
								Field.Scene.mDownPanel.IsEnabledArtefact[iArt]=true;
							}

							DownPanelM3.ArtefactSprite[iArt].ChangeScale(artScale, 0f, ChangeType.StartToEnd);
							// The meter is moved so its top follows its height. A y scale of 0.75
							// gives y = 10 + 0.75 * 44 = 43.
							float artY=10f+DownPanelM3.ArtefactSprite[iArt].Scale.y*44;
							var pos=DownPanelM3.ArtefactSprite[iArt].Position;
							Vector3 artPosition= new Vector3(pos.x,artY,pos.z);
							DownPanelM3.ArtefactSprite[iArt].ChangePosition(artPosition, 0f, ChangeType.StartToEnd);
							if (!Field.Scene.mDownPanel.IsEnabledArtefact[iArt])
							{
								FillScore(iArt);
							}
						}
					}
				}
			}
			else
			{
				// A random destroy skips artifact filling for this one brick and then clears the
				// flag.
				Match3Effects.IsDestroyRandom = false;
			}

			// A stone overlay on this cell is broken together with the brick.
			if (AdditionalSprite != null)
			{
				Field.StoneCount--;
				GameRoot.SoundSystem.PlaySound("rock_destroy");
				if (Field.StoneCount>0)
				{ //каждый камень рождает новый монет
					if (IsMonet) CreateMonet();
				
				}


				// The last stone decides the level ending by Field.Surprise: 0 is the puzzle, 1 is
				// the chest and ship.
				if (Field.StoneCount == 0 && Field.Surprise >= 0) //если последний камень и сундук или маяк
				{ 
					if (Field.Surprise == 0)
					{
						// The cell is locked and its brick hidden so the puzzle sprite can take
						// its place.
						IsLockedOnce = true;
						mBrick.Depth = 10;
						mBrick.Scale = new Vector3(0, 0, 1);

						mSurpriseSprite = Sprite.Create(gameObject, Field.ElementsSet, "Puzl");
						mSurpriseSprite.Position = Position;
						mSurpriseSprite.Depth = -2.15f;
						mSurpriseSprite.Scale = new Vector3(0.12f * Match3Field.ScaleX, 0.12f * Match3Field.ScaleY, 1f);
						ParticlesEmitter pePazzle = ParticlesEmitter.Create(mSurpriseSprite.gameObject, "artefact1");
						pePazzle.Depth = -20;
						pePazzle.Position = mSurpriseSprite.Position;

						// The scene is disabled two seconds later. After the stone animation, the
						// minigame effect runs and the level then advances.
						TimeBomb.Create(GameRoot.Instance.gameObject, 2f).OnTime = delegate
							{
							if (Field.Scene != null)
								Field.Scene.Enabled = false;
							};
						AdditionalSprite.Play(ChangeType.StartToEnd).OnFinish = delegate
						{
						mSurpriseSprite.Depth = -20;
							AdditionalSprite.DestroyImmediate();
							Field.StartMinigameEffect(mSurpriseSprite).OnFinish = delegate
							{
								TimeBomb.Create(GameRoot.Instance.gameObject, 0).OnTime = delegate
								{
									GameRoot.IncLevel();
									GameRoot.ScenarioProgress();
								};
							};
						};
					}

					if (Field.Surprise == 1)
					{
						// Only while ship progress is behind this chapter. For example, Chapter 3
						// with ShipProgress 5 gives 4 < 6, and progress becomes 7 and is saved.
						if (GameRoot.Profiles.Current.ShipProgress - 1 < GameRoot.Profiles.Current.Chapter * 2)
						{
							Field.Scene.IsShipEnabled = false;
							GameRoot.Profiles.Current.ShipProgress = (GameRoot.Profiles.Current.Chapter * 2) + 1;
							GameRoot.Profiles.Save();
							Field.Scene.Depth = Mathf.Abs(Field.Scene.Depth);

							#region поставить сундук и отдать фора сколько бы не было еще не разрушенных крыс

							// Locks remain, so the chest is placed but kept closed. SundukVisible
							// tells the check after this block to open it once the last lock is
							// cleared.
							if (Field.NumClosedCell > 0 && Field.StoneCount <= 0)
							{
								mSurpriseSprite = Sprite.Create(gameObject, Field.ElementsSet, "Sunduk");

								IsLockedOnce = true;
								mBrick.Depth = 10;
								mBrick.Scale = new Vector3(0, 0, 1);

								if (mBrick != null) mBrick.DestroyImmediate();
								mSurpriseSprite.Scale = new Vector3(0.75f, 0.75f, 1f);
								mSurpriseSprite.Position = new Vector3(Position.x, Position.y + 7, 1);
								mSurpriseSprite.Depth = -2.15f;
								AdditionalSprite.Play(ChangeType.StartToEnd).OnFinish += delegate
								{
									AdditionalSprite.DestroyImmediate();
								};

								Field.Scene.Sunduk = mSurpriseSprite;

								Field.Scene.SundukVisible = true;
							}

							#endregion

							#region поставить сундук и закрыть на нем уровень

							// No locks remain, so the chest opens at once and leads through the
							// level-end window to the ship screen.
							if (Field.NumClosedCell <= 0 && Field.StoneCount <= 0)
							{
								Field.Scene.SundukVisible = false;
								IsLockedOnce = true;
								mBrick.Depth = 10;
								mBrick.Scale = new Vector3(0, 0, 1);

								mSurpriseSprite = Sprite.Create(gameObject, Field.ElementsSet, "Sunduk");
								mSurpriseSprite.Scale = new Vector3(0.75f, 0.75f, 1f);
								mSurpriseSprite.Position = new Vector3(Position.x, Position.y + 7, 1);
								mSurpriseSprite.Depth = -12.15f;

								Field.Scene.Sunduk = mSurpriseSprite;

								if (AdditionalSprite != null)
								{
									AdditionalSprite.Play(ChangeType.StartToEnd).OnFinish += delegate
									{
										AdditionalSprite.DestroyImmediate();
										mSurpriseSprite.Depth = -10;
										if (mBrick != null) mBrick.DestroyImmediate();
										if (Brick != null) Brick.ChangeScale(new Vector3(0, 0, 1), 0, ChangeType.StartToEnd);
										if (BackImage != null)  BackImage.Depth = -7.2f;

										ShowParticle(Field.Scene.Sunduk);
										GameRoot.SoundSystem.PlaySound("house_light");
								
										Field.Scene.Sunduk.Play(ChangeType.StartToEnd, 0.2f).OnFinish += delegate
										{
											if (AdditionalSprite != null) AdditionalSprite.DestroyImmediate();
											if (Brick != null) Brick.ChangeScale(new Vector3(0, 0, 1), 0, ChangeType.StartToEnd);
											TimeBomb.Create(GameRoot.Instance.gameObject, 0.5f).OnTime = delegate
											{
												if (Brick != null) Brick.ChangeScale(new Vector3(0, 0, 1), 0, ChangeType.StartToEnd);
												Field.Scene.lvlEndM3Wnd = LevelEndM3Window.Create(Field.Scene, DynamicScene.CrossSceneEffect.Dark);
												Field.Scene.lvlEndM3Wnd.Show(1);
												Field.Scene.lvlEndM3Wnd.GetButton("OkButton").OnPress = delegate
												{
													if (Field.Scene.lvlEndM3Wnd != null) Field.Scene.lvlEndM3Wnd.DestroyImmediate();
													if (Field.Scene.Sunduk != null) Field.Scene.Sunduk.DestroyImmediate();
													Field.Scene.Enabled = false;
													Field.Scene.Visible = false;
													Field.Scene.ShipAvialable = true;
													ship = Ship.Create(Field.Scene, string.Empty, GameRoot.Profiles.Current.ShipProgress, DynamicScene.CrossSceneEffect.None);
													ship.Show(1);
													// The up panel is moved 500 units up while the ship
													// screen is shown and moved back when it is hidden.
													Field.Scene.mUpPanel.Position = new Vector3(Field.Scene.mUpPanel.Position.x, Field.Scene.mUpPanel.Position.y + 500, Field.Scene.mUpPanel.Position.z);
													ship.GetButton("BackButton").OnPress += delegate
													{
														Field.Scene.Depth = -Mathf.Abs(Field.Scene.Depth);
														ship.Hide(1).OnFinish += delegate
														{
															Field.Scene.Enabled = true;
															Field.Scene.Visible = true;
															ship.Visible = false;
															ship = null;
															Field.Scene.ShipAvialable = false;
															Field.Scene.mUpPanel.Position = new Vector3(Field.Scene.mUpPanel.Position.x, Field.Scene.mUpPanel.Position.y - 500, Field.Scene.mUpPanel.Position.z);
															Field.Scene.IsShipEnabled = true;
															// The normal level-end window is shown only when
															// nothing remains to clear and no path level is
															// running.
															if (Field.NumClosedCell <= 0 && Field.StoneCount <= 0 && !Field.PathEnabled)
															{

																Field.Scene.lvlEndWnd = LevelEndWindow.Create(Field.Scene, Field, DynamicScene.CrossSceneEffect.Dark);
																Field.Scene.lvlEndWnd.Hide(0);
																Field.Scene.lvlEndWnd.Show(0.3f);
																Field.Scene.lvlEndWnd.GetButton("OkButton").OnPress += delegate
																{
																	Field.Scene.IsShipEnabled = true;
																	GameRoot.IncLevel();
																	GameRoot.ScenarioProgress();
																};
															}
														};
													};
												};
											};

										};
									};
								}
							}
							#endregion
						}
						else
						{
							// The ship is already up to date for this chapter, so the last stone
							// just vanishes.
							AdditionalSprite.DestroyImmediate();
						}
					}

				}
				else
				{
					// A stone that is not the last plays its break animation, and the reference is
					// dropped.
					AdditionalSprite.Play(ChangeType.StartToEnd);
					AdditionalSprite = null;
				}
			}

			// Opens a chest left closed by the locks. The lock count drops in the lock branch, so
			// the chest opens at the next brick destruction after the last lock is gone.
			if (Field.StoneCount <= 0 && Field.NumClosedCell <= 0 && Field.Scene.SundukVisible)
			{
				Field.Scene.SundukVisible = false;
				Field.Scene.Sunduk.Depth = -10;
				ShowParticle(Field.Scene.Sunduk);

				if (Field.Scene.Sunduk != null)
				{
					IsSelected = true;
					// The cell is locked so nothing is placed on the chest while its animation and
					// windows run.
					IsLockedOnce = true;
					GameRoot.SoundSystem.PlaySound("house_light");
					Field.Scene.Sunduk.Play(ChangeType.StartToEnd, 0.2f).OnFinish += delegate
					{
						TimeBomb.Create(GameRoot.Instance.gameObject, 0.5f).OnTime = delegate
						{
							Field.Scene.lvlEndM3Wnd = LevelEndM3Window.Create(Field.Scene, DynamicScene.CrossSceneEffect.Dark);
							Field.Scene.lvlEndM3Wnd.Show(1f);

							Field.Scene.lvlEndM3Wnd.GetButton("OkButton").OnPress = delegate
							{
								if (Field.Scene.lvlEndM3Wnd != null) Field.Scene.lvlEndM3Wnd.DestroyImmediate();
								if (Field.Scene.Sunduk != null) Field.Scene.Sunduk.DestroyImmediate();
								Field.Scene.Enabled = false;
								Field.Scene.Visible = false;
								ship = Ship.Create(Field.Scene, string.Empty, GameRoot.Profiles.Current.ShipProgress, DynamicScene.CrossSceneEffect.None);
								ship.Show(1);
								Field.Scene.mUpPanel.Position = new Vector3(Field.Scene.mUpPanel.Position.x, Field.Scene.mUpPanel.Position.y + 500, Field.Scene.mUpPanel.Position.z);
								ship.GetButton("BackButton").OnPress += delegate
								{
									Field.Scene.Depth = -Mathf.Abs(Field.Scene.Depth);
									ship.Hide(1).OnFinish += delegate
									{
										Field.Scene.Enabled = true;
										Field.Scene.Visible = true;
										ship.Visible = false;
										ship = null;
										Field.Scene.mUpPanel.Position = new Vector3(Field.Scene.mUpPanel.Position.x, Field.Scene.mUpPanel.Position.y - 500, Field.Scene.mUpPanel.Position.z);
										Field.Scene.IsShipEnabled = true;
										// On a path level, the level-end window is not shown from
										// here.
										if (!Field.PathEnabled)
										{
											Field.Scene.lvlEndWnd = LevelEndWindow.Create(Field.Scene, Field, DynamicScene.CrossSceneEffect.Dark);
											Field.Scene.lvlEndWnd.Hide(0);
											Field.Scene.lvlEndWnd.Show(0.3f);
											Field.Scene.lvlEndWnd.GetButton("OkButton").OnPress += delegate
											{
												Field.Scene.IsShipEnabled = true;                                                
												GameRoot.IncLevel();
												GameRoot.ScenarioProgress();
											};
										}
									};
								};
							};
						};

					};
				}
			}

			// From here the cell is empty: the type and both destroy flags are reset before the
			// brick object is destroyed.
			BrickType = 0;
			IsBrickNeedDestroy = false;
			IsBrickDestroy = false;

			// A freed waypoint next to the character that has not been visited yet pulls the
			// character onto this cell.
			if (Field.PathEnabled && IsCharacterNeighbor
				&& IsPointOnWay && !IsPointOnWayVisited)
			{
				Field.MoveCharacter(this);
			}

			// The caving delay stops this cell from being a fall destination until
			// Match3Field.CavingTime has passed.
			mCavingTick = true;
			mCavingTime = Match3Field.CavingTime;

			if (Brick != null && Brick.gameObject != null)
			{
				DestroyImmediate(Brick.gameObject);
			}

			Brick = null;
		}

		// Coin timeline: idle up to 5 s, pulse until 9.5 s, stop the pulse, then shrink from 10 s
		// and destroy. Each stage is guarded by monetStep so it runs once.
		if (iconMonet != null) 
		{
					
			monetTime+=Time.deltaTime;
			
			if (monetTime >= 5f && monetTime < 9.5f) 
			{
				if (monetStep == 0)  
				{
				monetStep++;
				iconMonet.ChangeScale(new Vector3(0.9f, 0.9f, 1), 0.75f, ChangeType.PingPongCicled);
					
				}
								
			}
			
			if (monetTime>=9.5f)
			{
				if ((monetStep == 1)&& (iconMonet!=null)) 
				{
					if(iconMonet.ScaleKey!=null)iconMonet.ScaleKey.Stop();	
					monetStep++;
				}
			}
			
			if (monetTime >= 10f) 
			{
				if (monetStep == 2) 
				{
						iconMonet.ChangeScale(new Vector3(0.1f, 0.1f, 1), 0.8f, ChangeType.StartToEnd).OnFinish+=delegate {
							iconMonet.Destroy(2.0f);							
						};
						monetStep++;
					return;
				}
			}


			if (iconMonet.MouseOver)
			{
				// A coin is collected only once, on a fresh left click. The timer is reset so the
				// collect animation is not cut by the timed stages.
				if (Input.GetMouseButtonDown(0) && iconMonet != takenMonet)
				{
					takenMonet = iconMonet;
					if ((monetTime >= 5f) && (iconMonet!=null))
					{
						if (monetStep2 == 0)
						{
							if(iconMonet.ScaleKey!=null)iconMonet.ScaleKey.Stop();	
							monetStep2++;
						}
					}
					monetTime=0;
					// The same roll as in CreateMonet: values above 25 give the silver coin worth
					// 100, others the gold coin worth 500.
					string sprGoldOrSilver = (randomSelectMonet>25 ? "100" : "500");
					
					Sprite scoreAdd = Sprite.Create(gameObject, Field.ElementsSet, sprGoldOrSilver);
					scoreAdd.Position = Position; 
					scoreAdd.Depth = -30;
					scoreAdd.ChangeScale(new Vector3(1, 1, 1), 0.5f, ChangeType.StartToEnd).OnFinish+=delegate 
					{
						if (scoreAdd != null) scoreAdd.Destroy(0.5f);
					};

					// Three-point flight: from the coin, through a midpoint between the offset
					// coin and the resource counter, to the counter.
					List<Vector3> path = new List<Vector3>();
					path.Add(iconMonet.Position);																// этап увеличения
				    path.Add((iconMonet.Position+new Vector3(100,-200,1)+Field.Scene.mUpPanel.mResources.Position)/2);	// удаленее до середины
					path.Add(Field.Scene.mUpPanel.mResources.Position);										// этап передвижения в верхний монет
					
					// передвижение до верхнего монета
					ParticlesEmitter pePazzle = ParticlesEmitter.Create(iconMonet.gameObject,"hintshinines_flay");
					pePazzle.Position = iconMonet.Position;

          			if(iconMonet != null) iconMonet.ChangeScale(new Vector3(1, 1, 1), 0.3f, ChangeType.StartToEnd).OnFinish+=delegate {
						if (iconMonet != null)
						{
							iconMonet.ChangePosition(ref path, 1.5f, ChangeType.StartToEnd).OnFinish+=delegate {
								// The reward is added, saved and shown only when the coin reaches
								// the counter.
								GameRoot.Profiles.Current.ResourcesCount+=( randomSelectMonet>25? 100:500);
								GameRoot.Profiles.Save();
								Field.Scene.mUpPanel.mResources.Text=GameRoot.Profiles.Current.ResourcesCount.ToString();
								if (pePazzle != null)pePazzle.Destroy(1);
							};
						}
						iconMonet.ChangeColor(new Color(1f,1f,1f,0.0f),1,ChangeType.StartToEnd);						
					};

				}
			}
			
		}

		// While the ship screen exists, both panels are disabled again every frame.
		if (ship != null)
		{
			Field.Scene.mUpPanel.Enabled = false;
			Field.Scene.mDownPanel.Enabled = false;
		}
		
		if(dlgMonet != null)
		{
			Field.Scene.mUpPanel.Enabled = false;
			Field.Scene.mDownPanel.Enabled = false;
			
			Field.Scene.Enabled = false;
			// Re-enabling is tied to the dialog finishing. The field is cleared right after so the
			// handler is added only once.
			dlgMonet.OnFinish += delegate 
			{
				Field.Scene.mUpPanel.Enabled = true;
				Field.Scene.mDownPanel.Enabled = true;
				
				Field.Scene.Enabled = true;
			};
			dlgMonet = null;
		}
		// A finished match removes any coin still on the board.
		if (Field.Scene.IsM3End) 
		{
			if(iconMonet!=null)iconMonet.DestroyImmediate();
		}
	}

	#endregion

	/// <summary>
	/// Drops a coin from y = 1200 onto this cell over one second, then bounces it 10 units while
	/// shaking the scene 5 units. The first coin for a profile also shows a help dialog and saves
	/// that it was seen.
	/// </summary>
	private void CreateMonet()
	{
		ParticlesEmitter peMonet=null;
		// The roll decides both the sprite here and the reward later in Update.
		randomSelectMonet = Tools.Randomize.Int(0, 100);
		string sprGoldOrSilver = (randomSelectMonet>25 ? "MonetSilver" : "MonetGold");
		
		iconMonet = Sprite.Create(gameObject, Field.ElementsSet, sprGoldOrSilver);
		Vector3 v3Pos=Position;
		iconMonet.Position = new Vector3(v3Pos.x, 1200, v3Pos.z);
		iconMonet.Scale = new Vector3(0.7f, 0.7f, 1);
		iconMonet.Depth = -2.5f;
		iconMonet.ChangePosition(v3Pos, 1f, ChangeType.StartToEnd).OnFinish += delegate {
			v3Pos.y+=10;
			Field.Scene.Position=new Vector3(Field.Scene.Position.x,Field.Scene.Position.y-5,1);
			iconMonet.ChangePosition(v3Pos, 0.1f, ChangeType.StartToEnd).OnFinish+=delegate {
				v3Pos.y-=10;
				Field.Scene.Position=new Vector3(Field.Scene.Position.x,Field.Scene.Position.y+5,1);
				iconMonet.ChangePosition(v3Pos, 0.1f, ChangeType.StartToEnd).OnFinish+=delegate {
					if (!GameRoot.Profiles.Current.HelpMonet)
					{
						dlgMonet = GameRoot.Dialogs.Create(115, -1);
						if (dlgMonet != null)
							dlgMonet.Show();
						GameRoot.Profiles.Current.HelpMonet = true;
						GameRoot.Profiles.Save();
					}
					
					peMonet=ParticlesEmitter.Create(gameObject,"artefact1");
					peMonet.Position=Position;
					
					TimeBomb.Create(GameRoot.Instance.gameObject, 1f).OnTime += delegate
						{
							peMonet.Destroy(0.5f);
						};
				};
			};
		};
		
		// Breaks the stone overlay that produced the coin and destroys it after its animation.
		if (AdditionalSprite != null)
		{
			AdditionalSprite.Play(ChangeType.StartToEnd).OnFinish += delegate
			{
				if (AdditionalSprite != null)
					AdditionalSprite.DestroyImmediate();
			};
		}
		
		iconMonet.Play(ChangeType.StartToEnd);
	}

	/// <summary>
	/// Burst effect that flies the emitter to (512, 484) while scaling it 5000 times over 2 s. It
	/// starts fading after 1.5 s.
	/// </summary>
	private void ShowParticle(Sprite sprite)
	{
		ParticlesEmitter pePazzle = ParticlesEmitter.Create(sprite.gameObject, "artefact1");
		pePazzle.Position = sprite.Position;
		pePazzle.ChangePosition(new Vector3(512, 484, 1), 2f, ChangeType.StartToEnd);
		pePazzle.ChangeScale(new Vector3(pePazzle.Scale.x * 5000, pePazzle.Scale.y * 5000, 1), 2f, ChangeType.StartToEnd);
		pePazzle.Depth = -10;

		TimeBomb.Create(GameRoot.Instance.gameObject, 1.5f).OnTime = delegate
		{
			pePazzle.Destroy(1f);
		};
	}

	private Sprite showBox(Sprite spr)
	{
		spr = Sprite.Create(gameObject, Field.ElementsSet, "Sunduk");
		spr.Position = Position;
		spr.Depth = -10;
		if (mBrick != null) mBrick.DestroyImmediate();

		ShowParticle(spr);

		spr.Play(ChangeType.StartToEnd, 0.2f).OnFinish += delegate
		{
			if (AdditionalSprite != null) AdditionalSprite.DestroyImmediate();
			Field.Scene.lvlEndM3Wnd = LevelEndM3Window.Create(Field.Scene, DynamicScene.CrossSceneEffect.Dark);
			Field.Scene.lvlEndM3Wnd.Show(3f);

			if (spr != null) spr.DestroyImmediate();

			Field.Scene.lvlEndM3Wnd.GetButton("OkButton").OnPress = delegate
			{
				if (Field.Scene.lvlEndM3Wnd != null) Field.Scene.lvlEndM3Wnd.DestroyImmediate();
				Field.Scene.Enabled = false;
				Field.Scene.Visible = false;
				Field.Scene.ShipAvialable = true;
				ship = Ship.Create(Field.Scene, string.Empty, GameRoot.Profiles.Current.ShipProgress, DynamicScene.CrossSceneEffect.None);
				ship.Show(1);
				Field.Scene.mUpPanel.Position = new Vector3(Field.Scene.mUpPanel.Position.x, Field.Scene.mUpPanel.Position.y + 500, Field.Scene.mUpPanel.Position.z);
				ship.GetButton("BackButton").OnPress += delegate
				{
					Field.Scene.Depth = -Mathf.Abs(Field.Scene.Depth);
					ship.Hide(1).OnFinish += delegate
					{
						Field.Scene.Visible = true;
						Field.Scene.Enabled = true;
						Field.Scene.mUpPanel.Position = new Vector3(Field.Scene.mUpPanel.Position.x, Field.Scene.mUpPanel.Position.y - 500, Field.Scene.mUpPanel.Position.z);
						ship.Visible = false;
						ship = null;
						Field.Scene.ShipAvialable = false;
						Field.Scene.IsShipEnabled = true;
						if (Field.NumClosedCell <= 0 && Field.StoneCount <= 0 && !Field.PathEnabled)
						{
							Field.Scene.lvlEndWnd = LevelEndWindow.Create(Field.Scene, Field, DynamicScene.CrossSceneEffect.Dark);
							Field.Scene.lvlEndWnd.Hide(0);
							Field.Scene.lvlEndWnd.Show(0.3f);
							Field.Scene.lvlEndWnd.GetButton("OkButton").OnPress += delegate
							{
								Field.Scene.IsShipEnabled = true;
								GameRoot.IncLevel();
								GameRoot.ScenarioProgress();
							};
						}
					};
				};
			};
		};
		return spr;
	}

	/// <summary>
	/// Sends a small copy of the brick to its artifact meter, a spinning one-second flight. Target
	/// x is 287 + 120 * index, so index 2 lands at x = 527, y = 52.
	/// </summary>
	private void FillScore(int index)
	{
		Sprite flyingBrick = Sprite.Create(gameObject,Field.ElementsSet,"Brick"+(index+1));
		BricksCount[index]++;
		flyingBrick.Depth = -3f;
		flyingBrick.Position = new Vector3(Brick.Position.x, Brick.Position.y, 0);
		flyingBrick.Scale = new Vector3(0.5f, 0.5f, 0.5f);
		flyingBrick.ChangeAngles(new Vector3(0, 0, 360), 1f, ChangeType.StartToEnd);
		flyingBrick.ChangePosition(new Vector3(287 + (120*index), 52, 0), 1f, ChangeType.StartToEnd);
		flyingBrick.ChangeColor(new Color(1f, 1f, 1f, 1f), 1f, ChangeType.StartToEnd);
		flyingBrick.Destroy(1f);

		flyingBrick.Play(ChangeType.StartToEndCicled);
	}

	#region static

	/// <summary>
	/// Null-safe wrapper used by the field. It stops the brick animation except on bombs, and does
	/// nothing after the match has ended.
	/// </summary>
	public static void DestroyBrick(Match3Cell cell)
	{
		if (cell != null && cell.BrickType > 0)
		{
			if (cell.BrickType != Match3Field.BombType)
			{
				cell.Brick.Stop(true);
			}

			if (!cell.Field.Scene.IsM3End)
			{
				cell.DestroyBrick();
			}
		}
	}

	/// <summary>
	/// Makes a cell object under the scene and links it to the scene's field. FieldX and FieldY
	/// stay zero until set by the caller.
	/// </summary>
	public static Match3Cell Create(Match3Scene parent)
	{
		GameObject go = new GameObject();
		go.transform.parent = parent.gameObject.transform;

		Match3Cell cell = go.AddComponent<Match3Cell>();
		cell.Field = parent.Field;
		return cell;
	}
	#endregion
}
