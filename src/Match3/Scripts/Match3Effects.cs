/*
 * Draws and animates the match-three board on top of the Match3Field grid it inherits. Border and
 * path tiles are chosen by looking at neighbouring cells, and the board appears and disappears
 * through one of five randomly picked scale, angle and colour animations. Bomb blasts, random
 * clears and the third to fifth artefacts destroy bricks through particle emitters and timers, and
 * each extends FieldWorkTime by 0.4. Update drives the per-frame state: it counts down the
 * show-effect timer, orbits the helper sparks, and runs a bomb requested earlier through the
 * static NeedBombEffect, BombEffectX and BombEffectY fields, then calls the base update. Dialogs,
 * splash sprites, field shaking and mini-game icon flights are the remaining visual helpers.
 */
using System;
using System.Collections.Generic;
using Randomize = Tools.Randomize;
using UnityEngine;


public class Match3Effects: Match3Field
{
	/// <summary>
	/// Shared by all instances. ShowHelperSparks creates it only while it is null, so a later
	/// call's position and radius are ignored until other code clears it.
	/// </summary>
	public static ParticlesEmitter HelperParticle;
	/// <summary>
	/// Offsets from HelperPosition, recomputed every frame in Update while the sparks exist.
	/// </summary>
	private float HelperX = 0;
	private float HelperY = 0;
	/// <summary>
	/// Orbit angle in radians. ShowHelperSparks resets it to zero and Update advances it by four
	/// per second.
	/// </summary>
	private float HelperTime = 0;
	
	/// <summary>
	/// Other code sets this to request a bomb. Update clears it on the next frame and calls
	/// BombExplosion with BombEffectX and BombEffectY, so the blast happens inside the frame
	/// update.
	/// </summary>
	public static bool NeedBombEffect = false;
	public static int BombEffectX = 0, BombEffectY = 0;
	/// <summary>
	/// DestroyRandom sets IsDestroyRandom true and PressedMouse false; neither is read in this
	/// class.
	/// </summary>
	public static bool IsDestroyRandom = false, PressedMouse = false;
	
	private Vector3 HelperPosition = Vector3.zero;
	private Vector2 HelperRadius = Vector2.zero;
	
	public Match3Effects(Match3Scene scene): base (scene){}

	/// <summary>
	/// Static countdown in seconds, shared by every instance. Update decrements it and, on reaching
	/// zero, runs an on-play effect and reloads it from Randomize.Int(3, 5).
	/// </summary>
	private static float RandomElementTime = 5;
	
	// переменная показывающая играет ли сейчас какой либо визуальный эффект
	public bool IsPlayShowEffect
	{
		// True for about half a second after BuildRandomShowEffect, while Update counts
		// mCurrentEffectTime down. The hide effects do not start this timer.
		get{ return mCurrentEffectTime > 0; }
	}
	
	float mCurrentEffectTime = 0;
	
    
	/// <summary>
	/// Creates the sparks emitter and stores the orbit centre and radii that Update uses. Nothing
	/// happens when an emitter already exists.
	/// </summary>
	public void ShowHelperSparks(Vector3 pos, Vector2 radius)
	{
		if(HelperParticle == null)
		{
			HelperParticle = ParticlesEmitter.Create(Scene.gameObject, "help_spark");
			
			HelperPosition = pos;
			HelperTime = 0;
			
			HelperRadius = radius;
		}
	}
	
	// показать обычную картинку для границы
	public override void BuildBorder ()
	{
		// First of three passes. Each border cell with no image yet that touches a non-border cell
		// on one side gets a Border2 edge, turned by the open side: 0 for below (y + 1), 180 for
		// above, 90 for right, 270 for left. The checks run in that order and each match replaces
		// BackImage, so when several sides are open the last matching check decides.
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				int index = CellIndex (x, y);
				Match3Cell p = this [index];
				// Cells that already hold an image are skipped, so this pass fills gaps and keeps
				// existing images.
				if (!p.IsBorder || p.BackImage != null)
					continue;
				
				if (y < FieldHeight - 1)
				{
					int nextIndex = CellIndex (x, y + 1);
					if (!this [nextIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border2");
						p.BackImage.Angles = new Vector3(0, 0, 0);
					}
				}
				
				if (y > 0)
				{
					int prevIndex = CellIndex (x, y - 1);
					if (!this [prevIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border2");
						p.BackImage.Angles = new Vector3(0, 0, 180);
					}
				}
				if (x < FieldWidth - 1)
				{
					int nextIndex = CellIndex (x + 1, y);
					if (!this [nextIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border2");
						p.BackImage.Angles = new Vector3(0, 0, 90);
					}
				}

				if (x > 0)
				{
					int prevIndex = CellIndex (x - 1, y);
					if (!this [prevIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border2");
						p.BackImage.Angles = new Vector3(0, 0, 270);
					}
				}
			}
		}
		
		
		// Second pass, over border cells still without an image. A Border1 corner goes where both
		// orthogonal neighbours of one quadrant are border but the diagonal cell between them is
		// not. Example: at (3,3), with (4,3) and (3,4) border and (4,4) open, the angle is 90.
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				int index = CellIndex (x, y);
				Match3Cell p = this [index];
				if (!p.IsBorder || p.BackImage != null)
					continue;
				
				if (x < FieldWidth - 1 && y < FieldHeight - 1)
				{
					int nextXIndex = CellIndex (x + 1, y);
					int nextYIndex = CellIndex (x, y + 1);
					int nextXYIndex = CellIndex (x + 1, y + 1);
					if (this[nextXIndex].IsBorder && this[nextYIndex].IsBorder && !this[nextXYIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border1");
						p.BackImage.Angles = new Vector3(0, 0, 90);
					}
				}
					
				if (x < FieldWidth - 1 && y > 0)
				{
					int nextXIndex = CellIndex (x + 1, y);
					int prevYIndex = CellIndex (x, y - 1);
					int nextXPrevYIndex = CellIndex (x + 1, y - 1);
					if (this[nextXIndex].IsBorder && this[prevYIndex].IsBorder && !this[nextXPrevYIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border1");
						p.BackImage.Angles = new Vector3(0, 0, 180);
					}
				}
					
				if (x > 0 && y < FieldHeight - 1)
				{
					int prevXIndex = CellIndex (x - 1, y);
					int nextYIndex = CellIndex (x, y + 1);
					int prevXNextYIndex = CellIndex (x - 1, y + 1);
					if (this[prevXIndex].IsBorder && this[nextYIndex].IsBorder && !this[prevXNextYIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border1");
					}
				}
					
				if (x > 0 && y > 0)
				{
					int prevXIndex = CellIndex (x - 1, y);
					int prevYIndex = CellIndex (x, y - 1);
					int prevXPrevYIndex = CellIndex (x - 1, y - 1);
					if (this[prevXIndex].IsBorder && this[prevYIndex].IsBorder && !this[prevXPrevYIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border1");
						p.BackImage.Angles = new Vector3(0, 0, 270);
					}
				}
			}
		}
		
		// Third pass, over border cells that already have an image. When the side neighbour, the
		// diagonal and the other side of one quadrant are all non-border, the image is replaced by
		// Border3. The angle is 0 for left-and-down, 270 for left-and-up, 180 for right-and-up and
		// 90 for right-and-down.
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				int index = CellIndex (x, y);
				Match3Cell p = this [index];
				if (!p.IsBorder || p.BackImage == null)
					continue;
				
				if (x > 0 && y < FieldHeight - 1)
				{
					int prevXIndex = CellIndex (x - 1, y);
					int prevXNextYIndex = CellIndex (x - 1, y + 1);
					int nextYIndex = CellIndex (x, y + 1);
					if (!this [prevXIndex].IsBorder && !this [prevXNextYIndex].IsBorder && !this [nextYIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border3");
					}
				}

				if (x > 0 && y > 0)
				{
					int prevXIndex = CellIndex (x - 1, y);
					int prevXPrevYIndex = CellIndex (x - 1, y - 1);
					int prevYIndex = CellIndex (x, y - 1);
					if (!this [prevXIndex].IsBorder && !this [prevXPrevYIndex].IsBorder && !this [prevYIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border3");
						p.BackImage.Angles = new Vector3(0, 0, 270);
					}
				}

				if (x < FieldWidth - 1 && y > 0)
				{
					int nextXIndex = CellIndex (x + 1, y);
					int nextXPrevYIndex = CellIndex (x + 1, y - 1);
					int prevYIndex = CellIndex (x, y - 1);
					if (!this [nextXIndex].IsBorder && !this [nextXPrevYIndex].IsBorder && !this [prevYIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border3");
						p.BackImage.Angles = new Vector3(0, 0, 180);
					}
				}

				if (x < FieldWidth - 1 && y < FieldHeight - 1)
				{
					int nextXIndex = CellIndex (x + 1, y);
					int nextXNextYIndex = CellIndex (x + 1, y + 1);
					int nextYIndex = CellIndex (x, y + 1);
					if (!this [nextXIndex].IsBorder && !this [nextXNextYIndex].IsBorder && !this [nextYIndex].IsBorder)
					{
						p.BackImage = Sprite.Create (p.gameObject, ElementsSet, "Border3");
						p.BackImage.Angles = new Vector3(0, 0, 90);
					}
				}
			}
		}
	}

	// игровой метод для поворота спрайта в соответствии с путём
	private Vector3 RotatePathCellWay(Match3Cell p1, Match3Cell p2)
	{
		// Returns a z angle for the signed step from p1 to p2: +x gives 0, −x gives 180, −y gives
		// −90 and +y gives 90. A null cell, a zero step or a diagonal step returns zero, the same
		// as +x. BuildPath matches the text of this result against these four values.
		if(p1 == null || p2 == null)
		{
			return Vector3.zero;
		}
		
		Vector3 dp = CellsSignedDelta(p1, p2);
		if(dp.x > 0 && dp.y == 0)
		{
			return new Vector3(0,0,0);
		}
		if(dp.x < 0 && dp.y == 0)
		{
			return new Vector3(0,0,180);	
		}
		if(dp.x == 0 && dp.y < 0)
		{
			return new Vector3(0,0,-90);
		}
		if(dp.x == 0 && dp.y > 0)
		{
			return new Vector3(0,0,90);
		}
		return Vector3.zero;
	}

	// метод для поиска следующей клетки для пути
	private Match3Cell NextPatchCell(Match3Cell point)
	{
		if(point == null)
		{
			return null;
		}
		
		// Neighbours are tried in the order up (y − 1), left, down, right, and the first that lies
		// on the way and is not visited is taken, so a fork follows this order. A null from Cell
		// is skipped like an off-way cell. Null is returned when no neighbour qualifies, which
		// ends BuildPath's walk.
		var n = Cell(point.FieldX, point.FieldY - 1);
		if(n == null || !n.IsPointOnWay || n.IsPointOnWayVisited)
		{
			n = Cell(point.FieldX - 1, point.FieldY);
			if(n == null || !n.IsPointOnWay || n.IsPointOnWayVisited)
			{
				n = Cell(point.FieldX, point.FieldY + 1);
				if(n == null || !n.IsPointOnWay || n.IsPointOnWayVisited)
				{
					n = Cell(point.FieldX + 1, point.FieldY);
					if(n == null || !n.IsPointOnWay || n.IsPointOnWayVisited)
					{
						n = null;
					}
				}
			}
		}
		return n;
	}

	// построение пути
	public override void BuildPath (Match3Cell start)
	{
		// Walks the chain from start and gives each cell a start, corner, straight or end tile.
		// The tiles with the _2 suffix are used when Gameplay is 1.
		Match3Cell previous = null;
		Match3Cell current = start;
		Match3Cell next = NextPatchCell(current);
		// точка начала выхода пути - на ней нет предыдущего знака
		var isStart = true;
		while(current != null)
		{
			var isComplete = false;
			// When previous and next differ by one in both x and y, the path turns at current and
			// current gets a Way2 corner.
			var delta = CellsDelta(previous, next);
			if(delta.x == 1 && delta.y == 1)
			{
				if(Gameplay == 1)
				{
					current.BackImage = Sprite.Create (current.gameObject, ElementsSet, "Way2_2");
				}
				else
				{
					current.BackImage = Sprite.Create (current.gameObject, ElementsSet, "Way2");
				}
				// Example: previous (2,3), current (3,3), next (3,4). next minus previous is (1,1)
				// and next has current's x, so the corner is turned 180.
				if(next.FieldX - previous.FieldX == 1 && next.FieldY - previous.FieldY == 1 && next.FieldX - current.FieldX == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, 180);
				}
				if(next.FieldX - previous.FieldX == 1 && next.FieldY - previous.FieldY == 1 && next.FieldY - current.FieldY == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, 0);
				}
				if(next.FieldX - previous.FieldX == 1 && next.FieldY - previous.FieldY == -1 && next.FieldX - current.FieldX == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, 90);
				}
				if(next.FieldX - previous.FieldX == 1 && next.FieldY - previous.FieldY == -1 && next.FieldY - current.FieldY == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, -90);
				}
				if(next.FieldX - previous.FieldX == -1 && next.FieldY - previous.FieldY == 1 && next.FieldX - current.FieldX == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, -90);
				}
				if(next.FieldX - previous.FieldX == -1 && next.FieldY - previous.FieldY == 1 && next.FieldY - current.FieldY == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, 90);
				}
				if(next.FieldX - previous.FieldX == -1 && next.FieldY - previous.FieldY == -1 && next.FieldX - current.FieldX == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, 0);
				}
				if(next.FieldX - previous.FieldX == -1 && next.FieldY - previous.FieldY == -1 && next.FieldY - current.FieldY == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, 180);
				}
				isComplete = true;
			}
			else
			{
				// The first cell gets Way0, rotated from the direction to next: a step right (0)
				// gives −90, left (180) gives 90, down (+y, 90) gives 180 and up (−90) gives 0.
				if(isStart)
				{
					isStart = false;
					var attitude = RotatePathCellWay(current,next);
					if(Gameplay == 1)
					{
						current.BackImage = Sprite.Create (current.gameObject, ElementsSet, "Way0_2");
					}
					else
					{
						current.BackImage = Sprite.Create (current.gameObject, ElementsSet, "Way0");
					}
					// RotatePathCellWay returns z as one of 0, 180, 90 or −90, and the text of
					// that value is matched here. Any other text leaves the sprite's default
					// angle.
					switch(attitude.z.ToString())
					{
					case "180":current.BackImage.Angles = new Vector3(0, 0, 90);break;
					case "90":current.BackImage.Angles = new Vector3(0, 0, 180);break;
					case "-90":current.BackImage.Angles = new Vector3(0, 0, 0);break;
					case "0":current.BackImage.Angles = new Vector3(0, 0, -90);break;
					}
					isComplete = true;
				}
				// A cell with no next is the end of the path and gets Way3, rotated from the step
				// that arrived at it. When start is also the end, this overwrites the Way0 just
				// set.
				if(next == null && current != null)
				{
					var attitude = RotatePathCellWay(previous,current);
					if(Gameplay == 1)
					{
						current.BackImage = Sprite.Create (current.gameObject, ElementsSet, "Way3_2");
					}
					else
					{
						current.BackImage = Sprite.Create (current.gameObject, ElementsSet, "Way3");
					}
					switch(attitude.z.ToString())
					{
					case "0":current.BackImage.Angles = new Vector3(0, 0, 90);break;
					case "-90":current.BackImage.Angles = new Vector3(0, 0, 180);break;
					case "90":current.BackImage.Angles = new Vector3(0, 0, 0);break;
					case "180":current.BackImage.Angles = new Vector3(0, 0, -90);break;
					}
					isComplete = true;
				}
			}
			
			// Straight pieces: Way1 is turned 90 when previous is in the same column, which is a
			// vertical run, and stays at 0 otherwise. Previous is set by now, because the first
			// iteration always ends in one of the branches above.
			if(!isComplete)
			{
				if(Gameplay == 1)
				{
					current.BackImage = Sprite.Create (current.gameObject, ElementsSet, "Way1_2");
				}
				else
				{
					current.BackImage = Sprite.Create (current.gameObject, ElementsSet, "Way1");
				}
				if(previous.FieldX - current.FieldX == 0)
				{
					current.BackImage.Angles = new Vector3(0, 0, 90);
				}
				else
				{
					current.BackImage.Angles = new Vector3(0, 0, 0);
				}
			}
			
			// Marking the processed cell visited before looking for the next one stops
			// NextPatchCell from stepping back onto it.
			previous = current;
			previous.IsPointOnWayVisited = true;
			current = next;
			next = NextPatchCell(current);
		}
		
		// Clearing every flag lets a later BuildPath call walk the same cells again.
		foreach(var c in mCells)
		{
			c.IsPointOnWayVisited = false;
		}
	}
	
	// показ визуального эффекта - появление
	public override void BuildRandomShowEffect ()
	{
		// Picks one of the five appearance animations, then starts the half-second timer that
		// IsPlayShowEffect reports.
		switch(Tools.Randomize.Int(1, 5))
		{
		case 1:RandomShowEffect1();break;
		case 2:RandomShowEffect2();break;
		case 3:RandomShowEffect3();break;
		case 4:RandomShowEffect4();break;
		case 5:RandomShowEffect5();break;
		}
		
		mCurrentEffectTime = .5f;
	}
	
	// расположение элементов с поворотом
	private void RandomShowEffect1()
	{
		// Every cell image is set to opaque white. Non-border cells grow from zero scale with time
		// 1.1, and cells off the path also spin from 360 to 0, so path tiles keep the angle
		// BuildPath gave them.
		Match3Cell nowCell;
		int index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];

				if(nowCell != null && nowCell.BackImage != null)
				{
					nowCell.BackImage.MainColor = new Color(1, 1, 1, 1);
					if(!nowCell.IsBorder)
					{
						nowCell.BackImage.ChangeScale(new Vector3(0, 0, 1), new Vector3(1, 1, 1), 1.1f, ChangeType.StartToEnd);
						if(!nowCell.IsPointOnWay)
						{
							nowCell.BackImage.ChangeAngles(new Vector3(0, 0, 360), new Vector3(0, 0, 0), 1, ChangeType.StartToEnd);
						}
					}
				}
				
				index++;
			}
		}
	}
	
	// расположение элементов с диагональю
	private void RandomShowEffect2()
	{
		// Each cell's time is 3.1 × x × y / ((FieldHeight − 1)(FieldWidth − 1)). It is 0 on the
		// first row and column and 3.1 at the far corner. On a 9 × 9 field, cell (4,4) gets 3.1 ×
		// 16 / 64 = 0.775. Bricks of non-border cells scale and spin with the same time.
		Match3Cell nowCell;
		int index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];
				if(nowCell != null && nowCell.BackImage != null)
				{
					nowCell.BackImage.MainColor = new Color(1, 1, 1, 1);
					if(nowCell.BrickType > 0 && !nowCell.IsBorder)
					{
						nowCell.Brick.ChangeScale(
							new Vector3(0, 0, 1), 
							new Vector3(1, 1, 1), 
							3.1f / ((FieldHeight-1) * (FieldWidth-1)) * x * y,
							ChangeType.StartToEnd
						);
						nowCell.Brick.ChangeAngles(
							new Vector3(0, 0, -360), 
							new Vector3(0, 0, 0), 
							3.1f / ((FieldHeight-1) * (FieldWidth-1)) * x * y,
							ChangeType.StartToEnd
						);
					}
					if(!nowCell.IsBorder)
					{
						nowCell.BackImage.ChangeScale(
							new Vector3(0, 0, 1), 
							new Vector3(1, 1, 1), 
							3.1f / ((FieldHeight-1) * (FieldWidth-1)) * x * y,
							ChangeType.StartToEnd
						); 
						if(!nowCell.IsPointOnWay)
						{
							nowCell.BackImage.ChangeAngles(
								new Vector3(0, 0, 360), 
								new Vector3(0, 0, 0), 
								3.1f / ((FieldHeight-1) * (FieldWidth-1)) * x * y,
								ChangeType.StartToEnd
							);
						}
					}
				}
				index++;
			}
		}
	}
	
	// расположение элементов с увеличиванием элементов со смещением
	private void RandomShowEffect3()
	{
		// Scale only, with time 2.1 × x × y / ((FieldHeight − 1)(FieldWidth − 1)), rising from 0
		// at the top-left edges to 2.1 at the far corner.
		Match3Cell nowCell;
		var index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];
				if(nowCell != null && nowCell.BackImage != null)
				{
					nowCell.BackImage.MainColor = new Color(1, 1, 1, 1);
					if(!nowCell.IsBorder)
					{
						nowCell.BackImage.ChangeScale(
							new Vector3(0, 0, 1), 
							new Vector3(1, 1, 1), 
							2.1f / ((FieldHeight-1) * (FieldWidth-1)) * x * y,
							ChangeType.StartToEnd
						);
					}
				}
				index ++;
			}
		}
	}
	
	// расположение элементов с точек
	private void RandomShowEffect4()
	{
		// All non-border cells get the same time of 1. Border cells are left out entirely,
		// including the colour reset the other show effects apply.
		Match3Cell nowCell;
		var index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];
				if(nowCell != null && nowCell.BackImage != null && !nowCell.IsBorder)
				{
					nowCell.BackImage.MainColor = new Color(1, 1, 1, 1);
					nowCell.BackImage.ChangeScale(new Vector3(0, 0, 1), new Vector3(1, 1, 1), 1, ChangeType.StartToEnd);
					if(!nowCell.IsPointOnWay)
					{
						nowCell.BackImage.ChangeAngles(new Vector3(0, 0, 360), new Vector3(0, 0, 0), 1, ChangeType.StartToEnd);
					}
				}
				index++;
			}
		}	
	}
	
	// расположение элементов с передвижениями и поворотами
	private void RandomShowEffect5()
	{
		// Backgrounds spin from −90 and grow over 0.7. Bricks grow and fade to opaque white with
		// time 1.7 × x × y / ((FieldHeight − 1)(FieldWidth − 1)).
		Match3Cell nowCell;
		var index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];
				if(nowCell != null && nowCell.BackImage != null)
				{
					nowCell.BackImage.MainColor = new Color(1, 1, 1, 1);
					if(!nowCell.IsBorder)
					{
						if(!nowCell.IsPointOnWay)
						{
							nowCell.BackImage.ChangeAngles(new Vector3(0, 0, -90), new Vector3(0, 0, 0), .7f, ChangeType.StartToEnd);
						}
						nowCell.BackImage.ChangeScale(new Vector3(0, 0, 1), new Vector3(1, 1, 1), .7f, ChangeType.StartToEnd);
						if(nowCell.BrickType > 0)
						{
							nowCell.Brick.ChangeScale(new Vector3(0, 0, 1), new Vector3(1, 1, 1), 1.7f * x * y / ((FieldHeight-1) * (FieldWidth-1)), ChangeType.StartToEnd);
							nowCell.Brick.ChangeColor(new Color(1, 1, 1, 1), 1.7f / ((FieldHeight-1) * (FieldWidth-1)) * x * y, ChangeType.StartToEnd);
						}
					}
				}
				index++;
			}
		}
	}

	// показ визуального эффекта - скрытие
	public override void BuildRandomHideEffect ()
	{
		// After the chosen animation, every non-border cell loses its lock sprite if locked and
		// its select marker, and its flush sprite is made fully transparent. The bottom panel's
		// skip particle is destroyed too.
		switch(Tools.Randomize.Int(1, 5))
		{
		case 1:RandomHideEffect1();break;
		case 2:RandomHideEffect2();break;
		case 3:RandomHideEffect3();break;
		case 4:RandomHideEffect4();break;
		case 5:RandomHideEffect5();break;
		}
		
		var index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				if (!this [index].IsBorder)
				{
					if (this [index].IsLocked && this [index].LockSprite != null)
					{
						this [index].LockSprite.DestroyImmediate();
					}
					if (this [index].SelectMarker != null)
					{
						this [index].SelectMarker.DestroyImmediate();
					}
					if (this [index].FlushSprite !=  null)
					{
						this [index].FlushSprite.MainColor = new Color(0, 0, 0, 0);
					}
				}
				
				index++;
			}
		}
		
		if(DownPanelM3.SkipParticle != null)
		{
			DownPanelM3.SkipParticle.DestroyImmediate();
		}
	}
	
	// показ обычного закрытия
	private void RandomHideEffect1()
	{
		// Backgrounds spin and shrink over 1. Bricks shrink with time 2.1 × x × y / ((FieldHeight
		// − 1)(FieldWidth − 1)), and their cell is disabled when that finishes, except for the
		// last index.
		Match3Cell nowCell;
		var index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];
				// Index keeps changing after this line, so each lambda captures its own copy.
				// Capturing index itself would disable the wrong cell when the change finishes.
				var cellIndex = index;
				if(nowCell != null && nowCell.BackImage != null)
				{
					nowCell.BackImage.MainColor = new Color(1, 1, 1, 1);
					if(!nowCell.IsBorder)
					{
						nowCell.BackImage.ChangeAngles(new Vector3(0, 0, -360), new Vector3(0, 0, 0), 1, ChangeType.StartToEnd);
						nowCell.BackImage.ChangeScale(new Vector3(1, 1, 1), new Vector3(0, 0, 1), 1, ChangeType.StartToEnd);
						if(nowCell.BrickType > 0)
						{
							nowCell.Brick.ChangeScale(
								new Vector3(1, 1, 1), 
								new Vector3(0, 0, 1), 
								2.1f * x * y / ((FieldHeight-1) * (FieldWidth-1)),
								ChangeType.StartToEnd
							).OnFinish = ()=>{ if (cellIndex < FieldHeight * FieldWidth -1) {this [cellIndex].Enabled = false;}};
							nowCell.Brick.ChangeColor(
								new Color(1, 1, 1, 1), 
								1.1f / ((FieldHeight-1) * (FieldWidth-1)) * y * x, 
								ChangeType.StartToEnd
							);
						}
					}
					else
					{
						// Border cells are hidden at once, and their image is scaled to zero with
						// time 0.
						nowCell.Visible = false;
						nowCell.BackImage.ChangeScale(new Vector3(1, 1, 1), new Vector3(0, 0, 1), 0, ChangeType.StartToEnd);
					}
				}
				index++;
			}
		}
	}
	
	// закрытие с диагонали
	private void RandomHideEffect2()
	{
		// Backgrounds use time 2.0 × x × y and bricks use 2.5 × x × y, both divided by
		// (FieldHeight − 1)(FieldWidth − 1). On a 9 × 9 field, cell (8,8) gets 2.0 and 2.5. The
		// brick's finish disables the cell, except for the last index.
		Match3Cell nowCell;
		var index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];
				var cellIndex = index;
				if(nowCell != null && nowCell.BackImage != null)
				{
					nowCell.BackImage.MainColor = new Color(1, 1, 1, 1);
					if(!nowCell.IsBorder)
					{
						nowCell.BackImage.ChangeScale(
							new Vector3(1, 1, 1), 
							new Vector3(0, 0, 1), 
							2.0f * x * y / ((FieldHeight-1) * (FieldWidth-1)), 
							ChangeType.StartToEnd
						);
						if(nowCell.BrickType > 0)
						{
							nowCell.Brick.ChangeScale(
								new Vector3(1, 1, 1), 
								new Vector3(0, 0, 1), 
								2.5f * x * y / ((FieldHeight-1) * (FieldWidth-1)), 
								ChangeType.StartToEnd
							).OnFinish = ()=>{ if (cellIndex < FieldWidth * FieldHeight -1) {this [cellIndex].Enabled = false;}};
							nowCell.Brick.ChangeColor(
								new Color(1, 1, 1, 1), 
								1.1f / ((FieldHeight-1) * (FieldWidth-1)) * y * x, 
								ChangeType.StartToEnd
							);
						}
					}
					else
					{
						// Border cells are hidden, their colour changes with time x × y /
						// ((FieldHeight − 1)(FieldWidth − 1)), and they shrink with time 0.5.
						nowCell.Visible = false;
						nowCell.BackImage.ChangeColor(
							new Color(1, 1, 1, 1), 
							1.0f * x * y / ((FieldHeight-1) * (FieldWidth-1)), 
							ChangeType.StartToEnd
						);
						nowCell.BackImage.ChangeScale(
							new Vector3(1, 1, 1), 
							new Vector3(0, 0, 1), 
							0.5f, 
							ChangeType.StartToEnd
						);
					}
				}
				index++;
			}
		}
	}
	
	// закрытие точек
	private void RandomHideEffect3()
	{
		// Builds the offsets 0 to N − 2, where N = FieldWidth × FieldHeight, then shuffles them.
		// Cell i uses time 1.5 × offset[i] / N, so cells vanish in random order. On an 8 × 8 field
		// (N = 64), offset 32 gives 0.75.
		var lenght = FieldWidth * FieldHeight - 1;
		int[] offset = new int[lenght];
		for (int i = 0; i < lenght; i++)
		{
			offset[i] = i;
		}
		// Each step swaps two slots, so every offset stays in the array exactly once.
		for (int i = 0; i < lenght; i++)
		{
			var rnd = Tools.Randomize.Int(0, lenght - 1);
			var temp = offset[i];
			offset[i] = offset[rnd];
			offset[rnd] = temp;
		}
		for (int i = 0; i < lenght; i++)
		{
			if(this[i] != null && this[i].BackImage != null)
			{
				if(!this[i].IsBorder)
				{
					if(this[i].BrickType > 0)
					{
						// Starts from Match3Field.ScaleX and ScaleY rather than from 1, as the
						// other hide effects do.
						this[i].Brick.ChangeScale(
							new Vector3(Match3Field.ScaleX, Match3Field.ScaleY, 1), 
							new Vector3(0, 0, 1), 
							1.5f * offset[i] / (FieldHeight * FieldWidth), 
							ChangeType.StartToEnd
						);
					}
					this[i].BackImage.ChangeAngles(
						new Vector3(0, 0, 0), 
						new Vector3(0, 0, 180), 
						1.5f * offset[i] / (FieldHeight * FieldWidth), 
						ChangeType.StartToEnd
					);
					// Only the background's scale change disables the cell on finish. Border cells
					// below shrink with the shorter time 0.3 × offset[i] / N.
					if(this[i].BackImage != null)
					{
						var cellIndex = i;
						this[i].BackImage.ChangeScale(
							new Vector3(Match3Field.ScaleX, Match3Field.ScaleY, 1), 
							new Vector3(0, 0, 1), 
							1.5f * offset[i] / (FieldHeight * FieldWidth), 
							ChangeType.StartToEnd
						).OnFinish = ()=>{this[cellIndex].Enabled = false;};
					}
				}
				else
				{
					this[i].Visible = false;
					this[i].BackImage.ChangeScale(
						new Vector3(Match3Field.ScaleX, Match3Field.ScaleY, 1), 
						new Vector3(0, 0, 1), 
						0.3f * offset[i] / (FieldHeight * FieldWidth), 
						ChangeType.StartToEnd
					);
				}
			}
		}
		// The loops stop before the last cell, so it is shrunk here with a fixed 0.2 and is not
		// disabled.
		if(this[FieldHeight * FieldWidth -1].BackImage != null)
		{
			this[FieldHeight * FieldWidth -1].BackImage.ChangeScale(
			new Vector3(Match3Field.ScaleX, Match3Field.ScaleY, 1), 
			new Vector3(0, 0, 1),
			0.2f,
			ChangeType.StartToEnd);
		}
		if(this[FieldHeight * FieldWidth -1].Brick != null)
		{
			this[FieldHeight * FieldWidth -1].Brick.ChangeScale(
				new Vector3(Match3Field.ScaleX, Match3Field.ScaleY, 1), 
				new Vector3(0, 0, 1), 
				0.2f, 
				ChangeType.StartToEnd
			);
		}
	}
	
	// закрытие сферы
	private void RandomHideEffect4 ()
	{
		// Time is 2.6 − sin(xπ/W) × sin(yπ/H) × 2.5. It is 2.6 on the first row and column and
		// smallest near the middle. On an 8 × 8 field, cell (4,4) gets 2.6 − 1 × 1 × 2.5 = 0.1, so
		// the board closes from the centre outward. The background's finish disables the cell,
		// except for the last index.
		Match3Cell nowCell;
		var index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];
				var cellIndex = index;
				if(nowCell != null && nowCell.BackImage != null)
				{
					if(!nowCell.IsBorder)
					{
						if(nowCell.BrickType > 0)
						{
							nowCell.Brick.ChangeScale(
								new Vector3(1, 1, 1), 
								new Vector3(0, 0, 1), 
								2.6f - Mathf.Sin(x * Mathf.PI / FieldWidth) * Mathf.Sin(y  * Mathf.PI / FieldHeight) * 2.5f, 
								ChangeType.StartToEnd
							);
							nowCell.Brick.ChangeAngles(
								new Vector3(0, 0, 0), 
								new Vector3(0, 0, 180), 
								2.6f - Mathf.Sin(x  * Mathf.PI / FieldWidth) * Mathf.Sin(y  * Mathf.PI / FieldHeight) * 2.5f, 
								ChangeType.StartToEnd
							);
						}
						nowCell.BackImage.ChangeScale(
							new Vector3(1, 1, 1), 
							new Vector3(0, 0, 1), 
							2.6f - Mathf.Sin(x  * Mathf.PI / FieldWidth) * Mathf.Sin(y * Mathf.PI / FieldHeight) * 2.5f, 
							ChangeType.StartToEnd
						).OnFinish = ()=>{ if (cellIndex < FieldHeight * FieldWidth -1) {this [cellIndex].Enabled = false;}};
						nowCell.BackImage.ChangeAngles(
							new Vector3(0, 0, 0), 
							new Vector3(0, 0, 180), 
							2.6f - Mathf.Sin(x * Mathf.PI / FieldWidth) * Mathf.Sin(y * Mathf.PI / FieldHeight) * 2.5f, 
							ChangeType.StartToEnd
						);
					}
					else
					{
						nowCell.Visible = false;
						nowCell.BackImage.ChangeScale(
							new Vector3(1, 1, 1), 
							new Vector3(0, 0, 1), 
							0.3f, 
							ChangeType.StartToEnd
						);
					}
				}
				index++;
			}
		}
	}
	
	// закрытие звёздами
	private void RandomHideEffect5()
	{
		// Each brick gets two scale, two colour and two angle changes in a row: grow to 1.2 and
		// then to zero, fade to clear, and spin 720. How these combine depends on the sprite's
		// change handling. Backgrounds shrink over 1.0. This effect disables no cells.
		Match3Cell nowCell;
		var index = 0;
		for (int y = 0; y < FieldHeight; y++)
		{
			for (int x = 0; x < FieldWidth; x ++)
			{
				nowCell = this[index];
				if(nowCell != null && nowCell.BackImage != null)
				{
					if(!nowCell.IsBorder)
					{
						if(nowCell.BrickType > 0 && nowCell.Brick != null)
						{
							nowCell.Brick.ChangeScale(
								new Vector3(1, 1, 1), 
								new Vector3(1.2f, 1.2f, 1), 
								.7f,
								ChangeType.StartToEnd
							);
							nowCell.Brick.ChangeColor(
								new Color(1, 1, 1, 1), 
								new Color(1, 1, 1, 1), 
								1.8f,
								ChangeType.StartToEnd
							);
							nowCell.Brick.ChangeAngles(
								new Vector3(0, 0, 0), 
								new Vector3(0, 0, 720), 
								2.2f,
								ChangeType.StartToEnd
							);
							nowCell.Brick.ChangeScale(
								new Vector3(1.2f, 1.2f, 1), 
								new Vector3(0, 0, 0), 
								1.5f,
								ChangeType.StartToEnd
							);
							nowCell.Brick.ChangeColor(
								new Color(1, 1, 1, 1), 
								new Color(0, 0, 0, 0), 
								.1f,
								ChangeType.StartToEnd
							);
							nowCell.Brick.ChangeAngles(
								new Vector3(0, 0, 0), 
								new Vector3(0, 0, 720), 
								1.5f,
								ChangeType.StartToEnd
							);
						}
						if(nowCell.BackImage != null)
						{
							nowCell.BackImage.ChangeScale(
								new Vector3(1, 1, 1), 
								new Vector3(0, 0, 0), 
								1.0f,
								ChangeType.StartToEnd
							);
						}
					}
					else
					{
						if(nowCell != null)
						{
							nowCell.Visible = false;
						}
						if(nowCell.BackImage != null)
						{
							nowCell.BackImage.ChangeScale(new Vector3(1, 1, 1), new Vector3(0, 0, 0), 0, ChangeType.StartToEnd);
						}
					}
				}
				
				index++;
			}
		}
	}

	// игровые эффекты во время игры
	public void BuildRandomOnPlayEffect1()
	{
	}
	
	public void BuildRandomOnPlayEffect2()
	{
	}
	
	public void BuildRandomOnPlayEffect3()
	{
	}
	
	public void BuildRandomOnPlayEffect4()
	{
	}
	
	public void BuildRandomOnPlayEffect5()
	{
	}
	
	public void BuildRandomOnPlayEffect6()
	{
	}
	
	// эффекты для победы
	public void BombExplosion(int cx, int cy)
	{
		// Collects twelve candidates: indexes 0–3 are side neighbours, 4–7 are two steps away in a
		// line, and 8–11 are diagonals. Null entries, such as off-field positions, are skipped
		// below.
		var nearestCell = new Match3Cell[12];
		//соседняя клетка слева
		nearestCell[0] = Cell(cx - 1, cy);
		//соседняя клетка справа
		nearestCell[1] = Cell(cx + 1, cy);
		//соседняя клетка выше
		nearestCell[2] = Cell(cx, cy - 1);
		//соседняя клетка ниже
		nearestCell[3] = Cell(cx, cy + 1);
		
		
		//соседняя клетка слева
		nearestCell[4] = Cell(cx - 2, cy);
		//соседняя клетка справа
		nearestCell[5] = Cell(cx + 2, cy);
		//соседняя клетка выше
		nearestCell[6] = Cell(cx, cy - 2);
		//соседняя клетка ниже
		nearestCell[7] = Cell(cx, cy + 2);
		
		
		//2 соседние клетки вниз
		nearestCell[8] = Cell(cx - 1, cy + 1);
		nearestCell[9] = Cell(cx + 1, cy + 1);
		//2 соседние клетки наверх
		nearestCell[10] = Cell(cx - 1, cy - 1);
		nearestCell[11] = Cell(cx + 1, cy - 1);
		
		// The centre cell gets only a particle here; its brick is not destroyed by this method. No
		// brick is destroyed once Scene.IsM3End is set.
		var current = Cell(cx, cy);
		if(!Scene.IsM3End)
		{
			if(current != null)
			{
				if(!current.IsBorder)
				{
					var emitter = ParticlesEmitter.Create(Scene.gameObject, "destroy");
					if(emitter != null)
					{
						emitter.Depth = GameRoot.ParticleLeyer;
						emitter.Position = CellScreenCoord(current.FieldX, current.FieldY, GameRoot.ParticleLeyer);
					}
				}
				
			}
			
			for(int i = 0; i < 4; i++)
			{
				if(nearestCell[i] != null)
				{
					nearestCell[i].DestroyBrick();
					var emitter = ParticlesEmitter.Create(Scene.gameObject, "destroy");
					if(emitter != null)
					{
						emitter.transform.position = CellScreenCoord(nearestCell[i].FieldX, nearestCell[i].FieldY, GameRoot.ParticleLeyer);
					}
				}
			}
			
			// nearestCell.Length is 12, so the distance-two cells and diagonals are processed only
			// when FieldWidth is 15 or less.
			for(int i = 4; i < nearestCell.Length; i++)
			{
				if(nearestCell.Length >= FieldWidth - 3)
				{
					if(nearestCell[i] != null)
					{
						if(!Scene.IsM3End)
						{
							nearestCell[i].DestroyBrick();
						}
						var emitter = ParticlesEmitter.Create(Scene.gameObject, "destroy");
						if(emitter != null)
						{
							emitter.transform.position = CellScreenCoord(nearestCell[i].FieldX, nearestCell[i].FieldY, GameRoot.ParticleLeyer);
						}
					}
				}
			}
		}
		
		// Extends FieldWorkTime by 0.4, or restarts it at 0.4 when it is negative. For example,
		// 0.3 becomes 0.7 and −1 becomes 0.4.
		if(!Scene.IsM3End)
		{
			if (FieldWorkTime >= 0)
				FieldWorkTime +=  .4f;
			else
				FieldWorkTime = .4f;
		}
		
		nearestCell = null;
		// IsFieldChanged stays true until the two-second TimeBomb fires and clears it.
		IsFieldChanged = true;
		
		var bomb = TimeBomb.Create(GameRoot.Instance.gameObject, 2);
		
		bomb.OnTime += () => {
			IsFieldChanged = false;
		};
		GameRoot.SoundSystem.PlaySound("many_brick_destroy");
	}
	
	//разрушение случайных кирпичей
	public void DestroyRandom(int count)
	{
		// Draws count random positions. BrickableCell may return null and the same cell can be
		// drawn twice, so fewer than count bricks may be destroyed. The static
		// Match3Cell.DestroyBrick is used here instead of the instance method used elsewhere.
		IsDestroyRandom = true;
		PressedMouse = false;
		for(int i = 0; i < count; i++)
		{
			var fX = Tools.Randomize.Int(0, FieldWidth - 1);
			var fY = Tools.Randomize.Int(0, FieldHeight - 1);
			var p = BrickableCell(fX, fY);
			if(p != null)
			{
				if(!Scene.IsM3End)
				{
					Match3Cell.DestroyBrick(p);
				}
			}
		}
		if(!Scene.IsM3End)
		{
			if (FieldWorkTime >= 0)
				FieldWorkTime +=  .4f;
			else
				FieldWorkTime = .4f;
		}
		IsFieldChanged = true;
		
		var bomb = TimeBomb.Create(GameRoot.Instance.gameObject, 2);
		
		bomb.OnTime += () => {
			IsFieldChanged = false;
		};
		GameRoot.SoundSystem.PlaySound("randomClear");
	}

	// эффекты для артефактов
	//меч
	public override void Artefact1Destroy()
	{
		// Only switches the cursor while artefact 0 is enabled. Unlike artefacts three to five, it
		// does not consume the artefact or count it.
		if(Scene.mDownPanel.IsEnabledArtefact[0])
		{
			GameRoot.SetCursor("CursorArtefact1", 1.2f);
		}
	}
	// молния
	public override void Artefact2Destroy()
	{
		// Switches the cursor, plays a sound and sets IsPressArt[1], but leaves the artefact
		// enabled.
		if(Scene.mDownPanel.IsEnabledArtefact[1])
		{
			GameRoot.SetCursor("CursorArtefact1", 1.2f);
			GameRoot.SoundSystem.PlaySound("Molnia");
			
			Scene.mDownPanel.IsPressArt[1] = true;
		}
	}
	// вулкан
	public override void Artefact3Destroy()
	{
		if(Scene.mDownPanel.IsEnabledArtefact[2])
		{
			GameRoot.SoundSystem.PlaySound("Vulkan");
			if(!Scene.IsM3End)
			{
   				// Forty random draws. Each brickable cell gets an emitter that flies a three-point
   				// path over time 2: a fixed start, a random midpoint between 200 and 800 on each
   				// axis, then the cell. On arrival, the emitter is destroyed with argument 2, and
   				// the target brick is destroyed if the round had not ended at launch.
   				for(int i = 0; i < 40; i++)
   				{
   					var fX = Tools.Randomize.Int(0, FieldWidth - 1);
   					var fY = Tools.Randomize.Int(0, FieldHeight - 1);
   					var currCell = BrickableCell(fX, fY);
					if(currCell != null)
					{
						var emitter = ParticlesEmitter.Create(Scene.gameObject, "artefact3");
						if(emitter != null)
						{
							emitter.Depth = GameRoot.ParticleLeyer;
							var path = new List<Vector3>();
							path.Add(new Vector3(523, 52, 0));
							path.Add(new Vector3(Randomize.Int(200, 800), Randomize.Int(200, 800), 0));
							path.Add(CellScreenCoord(currCell.FieldX, currCell.FieldY, 0));
							emitter.ChangePosition(ref path, 2, ChangeType.StartToEnd);
							// Assigning with = and then adding with += keeps both handlers.
							// emitter and currCell are declared inside the loop, so each handler
							// acts on its own pair.
							emitter.OnPositionFinish = () => {
								emitter.Destroy(2);
							};
							if(!Scene.IsM3End)
							{
								emitter.OnPositionFinish += () => {
									currCell.DestroyBrick();
								};
							}
						}
					}
   				}
			}
			if(!Scene.IsM3End)
			{
				if (FieldWorkTime >= 0)
					FieldWorkTime +=  .4f;
				else
					FieldWorkTime = .4f;
			}
			// Consumes the artefact: counts the use, disables its button state and marks it
			// pressed.
			Match3Scene.ArtefCount ++;
			Scene.mDownPanel.IsEnabledArtefact[2] = false;
			Scene.mDownPanel.IsPressedArtefact[2] = true;
		}
	}
	// потоп
	public override void Artefact4Destroy()
	{
		if(Scene.mDownPanel.IsEnabledArtefact[3])
		{
			GameRoot.SoundSystem.PlaySound("Navodnenie");
			// Same flight as the third artefact, with fifty draws and a different start point.
			// Here the emitters launch even after the round ends; only brick destruction is gated
			// by IsM3End.
			for(int i = 0; i < 50; i++)
			{
				var fX = Tools.Randomize.Int(0, FieldWidth - 1);
				var fY = Tools.Randomize.Int(0, FieldHeight - 1);
				var currCell = BrickableCell(fX, fY);
				if(currCell != null)
				{
					var emitter = ParticlesEmitter.Create(Scene.gameObject, "artefact4");
					if(emitter != null)
					{
						emitter.Depth = GameRoot.ParticleLeyer;
						var path = new List<Vector3>();
						path.Add(new Vector3(641, 52, 0));
						path.Add(new Vector3(Randomize.Int(200, 800), Randomize.Int(200, 800), 0));
						path.Add(CellScreenCoord(currCell.FieldX, currCell.FieldY, 0));
						emitter.ChangePosition(ref path, 2, ChangeType.StartToEnd);
						emitter.OnPositionFinish = () => {
							emitter.Destroy(2);
						};
						if(!Scene.IsM3End)
						{
							emitter.OnPositionFinish += () => {
								currCell.DestroyBrick();
							};
						}
					}
				}
			}
			if(!Scene.IsM3End)
			{
				if (FieldWorkTime >= 0)
					FieldWorkTime +=  .4f;
				else
					FieldWorkTime = .4f;
			}
			
			Match3Scene.ArtefCount ++;
			Scene.mDownPanel.IsEnabledArtefact[3] = false;
			Scene.mDownPanel.IsPressedArtefact[3] = true;
		}
	}
	// землятресение
	public override void Artefact5Destroy()
	{
		if(Scene.mDownPanel.IsEnabledArtefact[4])
		{
			// Shakes every cell, then sends up to forty random bricks sliding to y = −64 over 1 at
			// depth −2.2. Each brick is destroyed when its move ends, with a dust emitter at its
			// cell.
			GroundShaking();
			GameRoot.SoundSystem.PlaySound("Zemletriasenie");
			if(!Scene.IsM3End)
			{
				for(int i = 0; i < 40; i++)
				{
					var fX = Tools.Randomize.Int(0, FieldWidth - 1);
					var fY = Tools.Randomize.Int(0, FieldHeight - 1);
					var currCell = BrickableCell(fX, fY);
					if(currCell != null)
					{
						if(!Scene.IsM3End)
						{
							currCell.Brick.ChangeScale(new Vector3(1, 1, 1), .5f, ChangeType.StartToEnd);
							currCell.Brick.ChangePosition(
								new Vector3(currCell.Brick.Position.x, -64, 0), 
								1, 
								ChangeType.StartToEnd
							).OnFinish = ()=>{ currCell.DestroyBrick();};
							currCell.Brick.Depth = -2.2f;
							var emitter = ParticlesEmitter.Create(Scene.gameObject, "dast");
							if(emitter != null)
							{
								emitter.Depth = GameRoot.ParticleLeyer;
								emitter.Position = CellScreenCoord(currCell.FieldX, currCell.FieldY, 0);
							}
						}
					}
				}
			}
			if(!Scene.IsM3End)
			{
				if (FieldWorkTime >= 0)
					FieldWorkTime +=  .4f;
				else
					FieldWorkTime = .4f;
			}


            Match3Scene.ArtefCount++;
			Scene.mDownPanel.IsEnabledArtefact[4] = false;
			Scene.mDownPanel.IsPressedArtefact[4] = true;
		}
	}
	
	// нажатие на карту в игре
	public override void MapPress()
	{
		// Saves the profiles before showing the confirmation dialog over a darkened scene.
		GameRoot.Profiles.Save();
		var window = AskExitMap.Create(Scene, DynamicScene.CrossSceneEffect.Dark);
		window.Depth = -10;
	}
	// нажатие на выход в меню
	public override void ExitInMenu()
	{
		// Runs the base handling first, then saves the profiles and opens the menu-exit dialog.
		base.ExitInMenu();
		GameRoot.Profiles.Save();
		var window = AskExitMenu.Create (Scene, DynamicScene.CrossSceneEffect.Dark);
		window.Depth = -10;
	}
	
	/// <summary>
	/// Guard that lets only one splash exist at a time. It is cleared when the fade-out finishes.
	/// </summary>
	bool SplashVisible = false;
	
	//создать сплеш
	public override void CreateSplash(Vector3 position, float showTime, string sectionName, string spriteName)
	{
		if (SplashVisible)
			return;
		
		SplashVisible = true;
		var spr = Sprite.Create(Scene.gameObject, sectionName, spriteName);
		spr.Position = position;
		spr.Depth = -9;
		spr.MainColor = new Color(1, 1, 1, 0);
		spr.Scale = new Vector3(0, 0, 1);
		
		// Fade-in and growth take timing. Then the fade-out takes 2.5 × timing, and the shrink 3.5
		// × timing. With showTime 2, timing is 0.5: the fade-in ends at 0.5, the fade-out and flag
		// reset at 1.75, and the shrink at 2.25.
		var timing = showTime * .25f;
		spr.ChangeColor(
			new Color(1, 1, 1, 1),
			timing,
			ChangeType.StartToEnd
		);
		spr.ChangeScale(
			new Vector3(1, 1, 1), 
			timing,
			ChangeType.StartToEnd
		).OnFinish = () => {
			spr.ChangeColor(
				new Color(1, 1, 1, 0), 
				timing * 2.5f,
				ChangeType.StartToEnd
			).OnFinish = () => {
				SplashVisible = false;
			};
			spr.ChangeScale(new Vector3(0, 0, 1), timing * 3.5f, ChangeType.StartToEnd);
		};
		
		// Destroys the sprite at 5 × timing, which is 2.5 in the example, after the fade-out has
		// already reset SplashVisible.
		var time = TimeBomb.Create(GameRoot.Instance.gameObject, timing * 5);
		time.OnTime += () => {
			if(spr != null)
			{
				spr.DestroyImmediate();
			}
		};
	}

	//анимация тряски поля
	public override void GroundShaking()
	{
		List<Vector3> shakeOffsets = new List<Vector3>();
		// i runs 20, 18, …, 2, giving ten offsets with a shrinking radius, each shifted by +5 on x
		// and y. x and y come from separate random samples.
		for(var i = 20; i > 0; i = i -2)
		{
			shakeOffsets.Add(new Vector3(UnityEngine.Random.insideUnitSphere.x * i + 5, UnityEngine.Random.insideUnitSphere.y * i + 5, 0));
		}
		
		List<Vector3> path = new List<Vector3>();
		
		for(int i = 0; i < FieldWidth * FieldHeight; i ++)
		{
			path.Clear();
			path.AddRange(shakeOffsets);
			// Every index from 0 to N − 1 is read, so each must hold a cell.
			Vector3 cellPosition = this[i].Position;
			// The bound 10 matches the ten offsets built above. The two appended copies of the
			// cell position end the eight-unit shake where the cell started.
			for(int j = 0; j < 10; j++)
			{
				path[j] = path[j] + cellPosition;
			}
			path.Add(cellPosition);
			path.Add(cellPosition);
			this[i].ChangePosition(ref path, 8, ChangeType.StartToEnd);
		}
	}
	
	// обновление на кадре
	public override void Update ()
	{
		if(mCurrentEffectTime > 0)
		{
			mCurrentEffectTime -= Time.deltaTime;
		}
		
		if(HelperParticle != null)
		{
			// Moves the sparks on an ellipse at four radians per second. With radius (10, 5) and
			// HelperTime π/2, the offset is (0, 5).
			HelperTime += Time.deltaTime * 4;
			HelperX = Mathf.Cos(HelperTime) * HelperRadius.x;
			HelperY = Mathf.Sin(HelperTime) * HelperRadius.y;
			
			HelperParticle.transform.position = new Vector3(HelperPosition.x + HelperX, HelperPosition.y + HelperY, 0);
		}
		
		// The on-play timer is static, so with several instances it runs down faster, once per
		// instance per frame.
		RandomElementTime -= Time.deltaTime;
		if(RandomElementTime <= 0)
		{
			switch(Tools.Randomize.Int(6, 6))
			{
			case 1:BuildRandomOnPlayEffect1();break;
			case 2:BuildRandomOnPlayEffect2();break;
			case 3:BuildRandomOnPlayEffect3();break;
			case 4:BuildRandomOnPlayEffect4();break;
			case 5:BuildRandomOnPlayEffect5();break;
			case 6:BuildRandomOnPlayEffect6();break;
			}
			RandomElementTime = Tools.Randomize.Int(3, 5);
		}
		
		// The bomb requested through the static fields runs here, before the base update.
		if(NeedBombEffect)
		{
			NeedBombEffect = false;
			BombExplosion(BombEffectX, BombEffectY);
		}
		
		// The base update runs last, so it sees any field changes made this frame.
		base.Update ();
	}
	
	// стартовый эффект мини-игры
	public override  ChangeKey StartMinigameEffect(Sprite iconSprite)
	{
		if (iconSprite != null)
		{
			// Shrinks the icon to 0.12 of the field scale, moves it over time 1 along a path from
			// its position through the midpoint to (512, 384), and grows it to 1 over 2. An icon
			// at (100, 200) passes (306, 292). The scale ChangeKey is returned so the caller can
			// attach to its finish; a null icon returns null.
			iconSprite.Scale = new Vector3(.12f * ScaleX, .12f * ScaleY, 1);
		    iconSprite.Depth = -20;

			List<Vector3> path = new List<Vector3>();
			path.Add(iconSprite.Position);
			path.Add(new Vector3((path[0].x + 512) * .5f, (384 + path[0].y) * .5f, 0));
			path.Add(new Vector3(512, 384, 0));
			iconSprite.ChangePosition(ref path, 1, ChangeType.StartToEnd);
			
			return iconSprite.ChangeScale(new Vector3(1, 1, 1), 2, ChangeType.StartToEnd);
		}
		return null;
	}
	
	// стартовый эффект мини-игры в матче 3
	public override ChangeKey StartMinigameEffectM3(Sprite iconSprite)
	{
		if (iconSprite != null)
		{
			// Same flight as StartMinigameEffect, but the path ends at (512, 444) and the icon
			// grows to 1.6.
			iconSprite.Scale = new Vector3(.12f * ScaleX, .12f * ScaleY, 1);
		    iconSprite.Depth = -20;

			List<Vector3> path = new List<Vector3>();
			path.Add(iconSprite.Position);
			path.Add(new Vector3((path[0].x + 512) * .5f, (444 + path[0].y) * .5f, 0));
			path.Add(new Vector3(512, 444, 0));
			iconSprite.ChangePosition(ref path, 1, ChangeType.StartToEnd);
			
			return iconSprite.ChangeScale(new Vector3(1.6f, 1.6f, 1), 2, ChangeType.StartToEnd);
		}
		return null;
	}
}
