/*
 * A minigame piece kept as a component on its own GameObject, linked through Create to the
 * MinigameAbstract on its parent. Parse reads the piece's hit polygon from XML into two regions.
 * Region is relative to the transform. DestinationRegion is shifted by the parsed position. Parse
 * also records that position as the base position that ToBasePosition animates back to. MouseOver
 * tests the cursor against Region, and InRegion tests a point against DestinationRegion. Once
 * UpdateChanger returns true and the piece is locked, Update hands it to the owning scene's
 * RemoveElement.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameObject : ChangeListener
{
	bool mIsLocked = false;
	/// <summary>
	/// Saved by JoinToObject so that a later call with null can restore it; stays null until the
	/// first non-null join.
	/// </summary>
	Transform mParentBeforeJoin=null;
	public bool mIsTruePosition=false;
	private MinigameAbstract mScene;
	public bool IsConected;
	public bool IsClicked;
	public List<MinigameObject> LincObjects = new List<MinigameObject>();
	public Sprite Picture;
	public Sprite SecondPicture;
	protected Region mRegion;
	/// <summary>
	/// Set to the parsed Position in Parse, so a piece built without Parse returns to the origin
	/// when ToBasePosition runs.
	/// </summary>
	protected Vector3 mBasePosition = Vector3.zero;
	public MinigameObject()
	{
	}
	public Region Region
	{
		get { return mRegion; }
		set { mRegion = value; }
	}
	/// <summary>
	/// Starts empty for every instance; Parse fills it with points offset by the piece position, so
	/// it holds scene coordinates rather than transform-relative ones.
	/// </summary>
	protected Region mDestinationRegion = new Region(true);
	public Region DestinationRegion
	{
		get { return mDestinationRegion; }
	}
	public int mType = -1;
	public int Type
	{
		get
		{
			return mType;
		}
		set
		{
			mType = value;
		}
	}
	Vector3 mTruePositions = Vector3.zero;
	public Vector3 TruePositions
	{
		get
		{
			return mTruePositions;
		}
		set
		{
			mTruePositions = value;
		}
	}
	public int TrueTypes { get; set; }
	Vector3 mTrueAngles = Vector3.zero;
	public Vector3 TrueAngles
	{
		get
		{
			return mTrueAngles;
		}
		set
		{
			mTrueAngles = value;
		}
	}
	public VoidDelegateVoid OnPress;
	public VoidDelegateVoid OnMouseMove;
	public VoidDelegateVoid OnJoint; 
	public VoidDelegateVoid OnUnjoint;

	/// <summary>
	/// Joining twice in a row overwrites the saved parent with the first target, so a later null
	/// restores that target, not the original parent.
	/// </summary>
	public void JoinToObject(GameObject target)
	{
		if(target != null)
		{
			mParentBeforeJoin = gameObject.transform.parent;
			gameObject.transform.parent = target.transform;
		}
		else if(mParentBeforeJoin != null)
		{
			gameObject.transform.parent = mParentBeforeJoin;
		}
	}
	public bool IsLocked
	{
		set { mIsLocked = value; }
		get { return mIsLocked; }
	}
	public bool IsTruePosition
	{
		get
		{
			return mIsTruePosition;
		}
		set
		{
			mIsTruePosition = value;
		}
	}

	public void ToBasePosition()
	{
		ChangePosition(mBasePosition, 0.5f, ChangeType.StartToEnd);
	}
	public void AddRegionPoint(int x, int y)
	{
	}
	public void AddElement(string x, int y)
	{
	}
	public void AddRegionPoint(string x, int y)
	{
	}
	public void SetPictureOffset(int x, int y)
	{
	}

	public override bool Parse(System.Xml.XmlNode node)
	{
		if (base.Parse(node))
		{
			try
			{
				// load region
				mRegion = new Region(true, gameObject.transform);
				List<Vector2> points = Tools.GetAttributeVector2Array(node, "RegionPoints");
				for (int i = 0; i < points.Count; i++)
				{
					mRegion.Add(points[i]);
					// Example: point (10,5) at position (300,200) becomes (310,205) in the
					// destination region, while mRegion keeps (10,5) because it was added before
					// the overwrite.
					points[i] = points[i] + new Vector2(Position.x,Position.y);
					mDestinationRegion.Add(points[i]);
				}

				mBasePosition = Position;

				// mScene is set only in Create, so this line needs the object to have been made
				// through Create.
				Picture = Sprite.Create(gameObject, mScene.name, node);
				if (Picture != null)
				{
					Picture.Parse(node);
				}
				
				mType = Tools.GetAttributeInt(node, "Type");
				mTrueAngles = Tools.GetAttributeVector3(node, "TryAngles");
				
				return true;
			}
			catch (System.Exception ex)
			{
				Logger.Message("Error parse mini game object: " + ex.ToString());
			}
		}
		return false;
	}

	public	bool InRegion(Vector3 point)
	{
		if (mDestinationRegion != null)
		{
			// A point counts only while the left button is up, so a dragged piece registers as
			// placed on drop, not while held.
			if (Input.GetMouseButton(0) == false)
			{
				if (mDestinationRegion.Inside(point.x, point.y) == true)
				{
					return true;
				}
			}		
		}
		return false;
	}

	public bool MouseOver
	{
		get
		{
			// The cursor is shifted by -24 in x and +16 in y before the test, the same offset
			// PuzzleMiniGame uses while dragging.
			var mousePosition = new Vector3(GameRoot.MousePosition.x - 24, GameRoot.MousePosition.y + 16, GameRoot.MousePosition.z);
			
			if (mRegion != null)
			{
				mRegion.UpdateTransform();
				if (mRegion.Inside(mousePosition.x, mousePosition.y))
				{
					return true;
				}
			}
			return false;
		}
	}

	// Update is called once per frame
	public	void Update()
	{
		if (!UpdateChanger()) 
			return;

		// Runs on every frame the piece stays locked and has a scene.
		if (IsLocked)
		{
			if (mScene != null)
			{
				mScene.RemoveElement(this, true);
				return;
			}
		}   
	}

	/// <summary>
	/// If the parent has no MinigameAbstract, mScene stays null, and Update never removes the
	/// piece.
	/// </summary>
	public static MinigameObject Create(GameObject parent)
	{
		GameObject newObject = new GameObject();
		newObject.transform.parent = parent.transform;
		MinigameObject element = newObject.AddComponent<MinigameObject>();
		element.mScene = parent.GetComponent<MinigameAbstract>();
		return element;
	}

	void OnDrawGizmos()
	{
		// rysowanie regionu
		if (mRegion == null) return;
		// Without a region parent, the raw points are offset by Position2D; otherwise the
		// transformed points are drawn. Both draw open polylines joining only consecutive points.
		Gizmos.color = Color.red;
		if (mRegion.Parent == null)
		{
			for (int i = 1, cnt = mRegion.Points.Count; i < cnt; i++)
			{
				Vector3 start = mRegion.Points[i - 1] + Position2D;
				Vector3 end = mRegion.Points[i] + Position2D;
				Gizmos.DrawLine(start, end);
			}
		}
		else
		{
			for (int i = 0, cnt = mRegion.TransformedPoints.Count; i < cnt - 1; i++)
			{
				Vector3 start = mRegion.TransformedPoints[i];
				Vector3 end = mRegion.TransformedPoints[i + 1];
				Gizmos.DrawLine(start, end);
			}
		}
		
		Gizmos.color = Color.red;
		for (int i = 0, cnt = mDestinationRegion.Points.Count; i < cnt - 1; i++)
		{
			Vector3 start = mDestinationRegion.Points[i];
			Vector3 end = mDestinationRegion.Points[i + 1];
			Gizmos.DrawLine(start, end);
		}
	}
}
