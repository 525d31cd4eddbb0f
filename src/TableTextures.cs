/*
 * Precomputes, when the class loads, the texture-space rectangles used to draw board cells, edge
 * strips and corner pieces from one tile sheet. Each TablePiece pairs a rectangle inside a
 * 100-pixel cell with the matching rectangle on the sheet, found by offsetting to a cell slot.
 * Corner, CornerDouble and Single group such pieces by direction, and the shared static instances
 * are built once through the private create properties. Static fields initialize in textual order,
 * so the rectangle and coordinate fields must stay declared above the pieces that read them.
 */
using UnityEngine;
using System;

//cashed sprite bounds
public class TableTextures : MonoBehaviour {

	[Header("Sprites")]
	public Sprite tableSprite;
	public Sprite tutorialSprite;

	/// <summary>
	/// 500 / 100 gives five cell slots per side, so slot coordinates run from 0 to 4.
	/// </summary>
	public const float TextureSize = 500.0f;
	public const float Cell = 100.0f;
	/// <summary>
	/// Corner squares are 20 pixels wide; placed at 80 (Cell * 0.8), they end flush with the
	/// 100-pixel cell edge.
	/// </summary>
	public const float Angle = 20.0f;

	/// <summary>
	/// Rectangles given to TablePiece are x, y, width, height within one cell.
	/// </summary>
	private static readonly Vector4 FullCell = new Vector4(0,0,Cell,Cell);

	/// <summary>
	/// Added to a min/max rectangle, this moves each edge one pixel inward, so (100,100,200,200)
	/// becomes (101,101,199,199).
	/// </summary>
	private static readonly Vector4 OneFix = new Vector4(1,1,-1,-1);

	// Cell coordinates
	private static readonly Vector2 c11 = new Vector2(1,1);
	private static readonly Vector2 c21 = new Vector2(2,1);
	private static readonly Vector2 c22 = new Vector2(2,2);

	/// <summary>
	/// Full cells are taken from slot (1,1) and slot (2,1), each trimmed by one pixel; TutorialFill
	/// uses slot (0,0).
	/// </summary>
	public static TablePiece ActiveOdd = new TablePiece(FullCell,c11,true);
	public static TablePiece ActiveEven = new TablePiece(FullCell,c21,true);
	public static TablePiece TutorialFill = new TablePiece(FullCell,new Vector2(0,0),true);

	private static readonly Vector4 AngleTopLeft = new Vector4(0,Cell * 0.8f,Angle,Angle);
	private static readonly Vector4 AngleTopRight = new Vector4(Cell * 0.8f,Cell * 0.8f,Angle,Angle);
	private static readonly Vector4 AngleBottomRight = new Vector4(Cell * 0.8f,0,Angle,Angle);
	private static readonly Vector4 AngleBottomLeft = new Vector4(0,0,Angle,Angle);

	public class TablePiece {
		public Vector4 cellRect;
		public Vector4 textureRect;
		/// <summary>
		/// cell_cord is a slot index counted in cells, not pixels; add_ones trims the result by
		/// OneFix.
		/// </summary>
		public TablePiece(Vector4 cell,Vector2 cell_cord,bool add_ones = false){
			cellRect = cell;

			cell_cord *= Cell;
			Vector2 tex = new Vector2(cell_cord.x + cell.x,cell_cord.y+cell.y);
			// Unlike cellRect, textureRect is stored as min x, min y, max x, max y. For ActiveOdd,
			// slot (1,1) scales to (100,100), giving (100,100,200,200) before trimming.
			textureRect = new Vector4(tex.x,tex.y,tex.x+cell.z,tex.y+cell.w);
			if(add_ones){
				textureRect += OneFix;
			}
		}
	}

	/// <summary>
	/// All four inner corners are cut from the 20-pixel corner squares of slot (2,2), without
	/// trimming.
	/// </summary>
	private static TableTextures.Corner createInnerAngle {
		get {
			Corner corner = new Corner();
			corner.NE = new TablePiece(AngleTopRight,c22);
			corner.WN = new TablePiece(AngleTopLeft,c22);
			corner.ES = new TablePiece(AngleBottomRight,c22);
			corner.SW = new TablePiece(AngleBottomLeft,c22);
			return corner;
		}
	}

	private static TableTextures.Corner createOuterAngle {
		get {
			Corner corner = new Corner();

			// Cell * 0.04f is 4, which the constructor multiplies by Cell again, so this reads
			// slot (4,4) and yields sheet rect (400,400,420,420). The outer corners come from the
			// sheet's four corner slots.
			corner.NE = new TablePiece(AngleBottomLeft,new Vector2(Cell * 0.04f,Cell * 0.04f));
			corner.WN = new TablePiece(AngleBottomRight,new Vector2(0,Cell * 0.04f));
			corner.ES = new TablePiece(AngleTopLeft,new Vector2(Cell * 0.04f,0));
			corner.SW = new TablePiece(AngleTopRight,new Vector2(0,0));

			return corner;
		}
	}

	public static TableTextures.Single topBorder = new Single();

	/// <summary>
	/// These initializers run the create properties once at class load and rely on the Angle and
	/// coordinate fields above already being set.
	/// </summary>
	public static TableTextures.Corner outerAngle = createOuterAngle;

	public static TableTextures.Corner innerBorder = createInnerAngle;

	/// <summary>
	/// Slot coordinates here are also Cell times a hundredth, so 0.03f means slot 3; the pieces
	/// come from columns and rows 0, 1, 3 and 4.
	/// </summary>
	private static TableTextures.CornerDouble createABorder {
		get {
			CornerDouble corner = new CornerDouble();

			corner.NE = new TablePiece(AngleBottomRight,new Vector2(Cell * 0.03f,Cell * 0.04f));
			corner.WS = new TablePiece(AngleBottomRight,new Vector2(0,Cell * 0.01f));

			corner.WN = new TablePiece(AngleTopRight,new Vector2(0,Cell * 0.03f));
			corner.SE = new TablePiece(AngleTopRight,new Vector2(Cell * 0.03f,0));

			corner.ES = new TablePiece(AngleBottomLeft,new Vector2(Cell * 0.04f,Cell * 0.01f));
			corner.NW = new TablePiece(AngleBottomLeft,new Vector2(Cell * 0.01f,Cell * 0.04f));

			corner.EN = new TablePiece(AngleTopLeft,new Vector2(Cell * 0.04f,Cell * 0.03f));
			corner.SW = new TablePiece(AngleTopLeft,new Vector2(Cell * 0.01f,0));

			return corner;
		}
	}

	/// <summary>
	/// Same layout as createABorder, with every slot-1 and slot-3 offset replaced by slot 2.
	/// </summary>
	private static TableTextures.CornerDouble createSBorder {
		get {
			CornerDouble corner = new CornerDouble();

			corner.NE = new TablePiece(AngleBottomRight,new Vector2(Cell * 0.02f,Cell * 0.04f));
			corner.WS = new TablePiece(AngleBottomRight,new Vector2(0,Cell * 0.02f));

			corner.WN = new TablePiece(AngleTopRight,new Vector2(0,Cell * 0.02f));
			corner.SE = new TablePiece(AngleTopRight,new Vector2(Cell * 0.02f,0));

			corner.ES = new TablePiece(AngleBottomLeft,new Vector2(Cell * 0.04f,Cell * 0.02f));
			corner.NW = new TablePiece(AngleBottomLeft,new Vector2(Cell * 0.02f,Cell * 0.04f));


			corner.EN = new TablePiece(AngleTopLeft,new Vector2(Cell * 0.04f,Cell * 0.02f));
			corner.SW = new TablePiece(AngleTopLeft,new Vector2(Cell * 0.02f,0));

			return corner;
		}
	}

	public static TableTextures.CornerDouble aBorder = createABorder;

	public static TableTextures.CornerDouble sBorder = createSBorder;

	/// <summary>
	/// Four edge strips from slot (2,2): N and S are 60 by 20 pixels at y 0 and y 80, while E and W
	/// are 20 by 60 at x 0 and x 80.
	/// </summary>
	public class Single {
		public TableTextures.TablePiece N = new TableTextures.TablePiece(new Vector4(Cell * 0.2f,0,Cell * 0.6f,Cell * 0.2f),c22);
		public TableTextures.TablePiece E = new TableTextures.TablePiece(new Vector4(0,Cell * 0.2f,Cell * 0.2f,Cell * 0.6f),c22);
		public TableTextures.TablePiece W = new TableTextures.TablePiece(new Vector4(Cell * 0.8f,Cell * 0.2f,Cell * 0.2f,Cell * 0.6f),c22);
		public TableTextures.TablePiece S = new TableTextures.TablePiece(new Vector4(Cell * 0.2f,Cell * 0.8f,Cell * 0.6f,Cell * 0.2f),c22);
	}

	/// <summary>
	/// Holds one piece per two-letter direction key; CornerDouble below keeps both orders of each
	/// pair as separate pieces.
	/// </summary>
	public class Corner {
		public TableTextures.TablePiece NE;
		public TableTextures.TablePiece WN;
		public TableTextures.TablePiece ES;
		public TableTextures.TablePiece SW;
	}

	public class CornerDouble {
		public TableTextures.TablePiece NE;
		public TableTextures.TablePiece EN;

		public TableTextures.TablePiece WN;
		public TableTextures.TablePiece NW;

		public TableTextures.TablePiece ES;
		public TableTextures.TablePiece SE;

		public TableTextures.TablePiece SW;
		public TableTextures.TablePiece WS;
	}
}
