/*
 * Builds the board background mesh as quads in three parallel lists of positions, UVs and colors,
 * computed by one of the create methods and replayed on every OnFill. createNormalTable lays
 * checkerboard tiles on playable cells and picks border pieces for the cells around them from
 * their eight neighbors. The two inverted variants instead cover everything except a given set of
 * cells with a fill texture, leaving those cells as holes. drawBorder turns a grid coordinate,
 * rotated through the table's direction, into a pixel rectangle; drawFiller takes a ready
 * rectangle. The create methods set table and cell_width, which drawBorder needs, so one must run
 * before any quad is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("valnoTro/Table Renderer/Table Renderer")]
public class TableRenderer : TableRendererBase
{
  public TableTextures tableTextures;

  // How wide the grid should be
  int cell_width;

  private Table table;

  private Texture tex;


  /// <summary>
  /// Each quad adds four entries to each list, so index i refers to the same corner in all three.
  /// </summary>
  readonly List<Vector3> precalculatedVerts = new List<Vector3>();
  readonly List<Vector2> precalculatedUvs = new List<Vector2>();
  readonly List<Color> precalculatedColors = new List<Color>();

    /// <summary>
    /// Shifts cell quads from drawBorder only; it stays zero unless an inverted table has been
    /// built.
    /// </summary>
    Vector2 backgroundOffset = Vector2.zero;

  protected override void OnStart () {
    base.OnStart();
    MakePixelPerfect();
  }

  // OnFill() implementation - the main part of this
  // It adds quads to verts, uvs and cols.  They specify the
  // current state of the widget, i.e the part of it that takes active
  // screen space
  // For this it uses preprecalculated versions of the above
  public override void OnFill (List<Vector3> verts, List<Vector2> uvs, List<Color> cols) {

    // Index where this widget's vertices begin, passed to onPostFill so a post-process can touch
    // only the quads added here.
    int offset = verts.Count;

    // Fill verts, uvs and cols with the precalculated data
    for(int i=0; i<precalculatedVerts.Count; i++) {
      verts.Add(precalculatedVerts[i]);
      uvs.Add(precalculatedUvs[i]);
      cols.Add(precalculatedColors[i]);
    }

    // Apply post process if needed
    if(onPostFill != null) {
      onPostFill(this, offset, verts, uvs, cols);
    }
  }

  // Returns dimensions of a sprite with ints for normal drawing
  // (i.e not floats for sweet table expansion)
  Vector4 spriteDrawingDimensions(Vector2 p, TableTextures.TablePiece img) {
    // cellRect is given in units where 100 is one cell width and is scaled by cell_width/100. With
    // cell_width 80, p (2,1) and cellRect (10,0,50,100): wk 0.8, x1 = round(160+8) = 168, y1 = 80,
    // x2 = round(168+40) = 208, y2 = round(80+80) = 160. Each edge is rounded to a whole pixel.
    float k = cell_width;
    float wk = k/100.0f;

    float x1 = Mathf.Round(cell_width*p.x + img.cellRect.x*wk);
    float y1 = Mathf.Round(cell_width*p.y + img.cellRect.y*wk);

    float x2 = Mathf.Round(x1 + img.cellRect.z*wk);
    float y2 = Mathf.Round(y1 + img.cellRect.w*wk);

    return new Vector4(x1, y1, x2, y2);
  }

  // Returns floats shifted so they match the texture
  Vector4 spriteDrawingUVs (TableTextures.TablePiece img) {
    // Scales textureRect by 0.002, so a value of 500 becomes UV 1.0.
    return img.textureRect*0.002f;
  }

  void drawBorder(TableTextures.TablePiece img_n, float x, float y) {
    // Passing the grid position through direction_modifier places pieces where a rotated board
    // puts that cell.
    Vector2 p = table.direction_modifier(new Vector2(x, y));
    Vector4 v = spriteDrawingDimensions(p, img_n);
    Vector4 uv = spriteDrawingUVs(img_n);

    // Corners go (x1,y1), (x1,y2), (x2,y2), (x2,y1), and the UVs below follow the same order so
    // the texture keeps its orientation.
    precalculatedVerts.Add(new Vector3( v.x + backgroundOffset.x, v.y + backgroundOffset.y));
    precalculatedVerts.Add(new Vector3( v.x + backgroundOffset.x, v.w + backgroundOffset.y));
    precalculatedVerts.Add(new Vector3( v.z + backgroundOffset.x, v.w + backgroundOffset.y));
    precalculatedVerts.Add(new Vector3( v.z + backgroundOffset.x, v.y + backgroundOffset.y));

    precalculatedUvs.Add(new Vector2( uv.x, uv.y));
    precalculatedUvs.Add(new Vector2( uv.x, uv.w));
    precalculatedUvs.Add(new Vector2( uv.z, uv.w));
    precalculatedUvs.Add(new Vector2( uv.z, uv.y));

    // The widget color is copied at build time, so a later color change shows only after the quads
    // are rebuilt.
    Color col = color;

    precalculatedColors.Add(col);
    precalculatedColors.Add(col);
    precalculatedColors.Add(col);
    precalculatedColors.Add(col);
  }

  /// <summary>
  /// The rectangle is already in local pixels, so neither rounding nor backgroundOffset is applied.
  /// </summary>
  void drawFiller(TableTextures.TablePiece img_n, Vector4 v) {
    Vector4 uv = spriteDrawingUVs(img_n);

    precalculatedVerts.Add(new Vector3( v.x, v.y));
    precalculatedVerts.Add(new Vector3( v.x, v.w));
    precalculatedVerts.Add(new Vector3( v.z, v.w));
    precalculatedVerts.Add(new Vector3( v.z, v.y));

    precalculatedUvs.Add(new Vector2( uv.x, uv.y));
    precalculatedUvs.Add(new Vector2( uv.x, uv.w));
    precalculatedUvs.Add(new Vector2( uv.z, uv.w));
    precalculatedUvs.Add(new Vector2( uv.z, uv.y));

    Color col = color;

    precalculatedColors.Add(col);
    precalculatedColors.Add(col);
    precalculatedColors.Add(col);
    precalculatedColors.Add(col);
  }

  /// <summary>
  /// Cells outside the grid count as not showable when getCell2 returns null for them, which the
  /// border ring at -1 and width relies on.
  /// </summary>
  bool isShowableCell(int x, int y) {
    Cell c = table.getCell2(x, y);

    return (c!=null) && (c.showable);
  }

  /// <summary>
  /// Covers every cell not in show_points, plus the area around the board, with the tutorial fill,
  /// so only the listed cells stay uncovered.
  /// </summary>
  public void createInvertedTable (Table newTable, int cellWidth, List<Point> show_points, UIWidget scene_background, BasicAnimation basic_animation)
  {
    // Used as a set; duplicate points just overwrite the same key.
    var poss = new Dictionary<Point, int>();
    foreach (var p in show_points)
    {
      poss[p] = 1;
    }

    // Create new table render
    tex = tableTextures.tutorialSprite.texture;
    mainTexture = tex;


    // Setup some internal variables based on params
    int tw = newTable.width;
    int th = newTable.height;
    table = newTable;
    this.cell_width = cellWidth;


    // Converts the board widget's first world corner into this transform's space as a vector and
    // adds half the background size, giving the board's corner in the coordinates used for the
    // fill strips.
    var v = basic_animation.tableRendererWidget.worldCorners;
    var loc = transform.InverseTransformVector(v[0]);
    backgroundOffset = new Vector2(loc.x+scene_background.width*0.5f, loc.y+scene_background.height*0.5f);

    // Opposite corner of the board, tw and th cells further on.
    Vector2 localEnd = new Vector2(backgroundOffset.x+cellWidth*tw, backgroundOffset.y+cellWidth*th);

    for (var i = 0; i < tw; i++)
    {
      for (var j = 0; j < th; j++)
      {
        var p = new Point(i, j);
        if (!poss.ContainsKey(p))
        {
          // One quad per hidden cell, shifted by backgroundOffset inside drawBorder.
          drawBorder(TableTextures.TutorialFill, i, j);
        }
      }
    }

    // Four strips around the board: left full height, below, above, right full height. With a
    // 720x1280 background, offset (40,200) and an 8x8 board of 80-pixel cells, localEnd is
    // (680,840): left x 0..40, below y 0..200, above y 840..1280, right x 680..720.
    drawFiller(TableTextures.TutorialFill, new Vector4(0, 0, backgroundOffset.x, scene_background.height));
    drawFiller(TableTextures.TutorialFill, new Vector4(backgroundOffset.x, 0, localEnd.x, backgroundOffset.y));
    drawFiller(TableTextures.TutorialFill, new Vector4(backgroundOffset.x, localEnd.y, localEnd.x, scene_background.height));
    drawFiller(TableTextures.TutorialFill, new Vector4(localEnd.x, 0, scene_background.width, scene_background.height));
  }

    /// <summary>
    /// Same as createInvertedTable, but the strips reach 5 pixels past the background edges and,
    /// when a booster widget is given, the left strip leaves a hole around it.
    /// </summary>
    public void createInvertedTableForBoosterUsage(Table newTable, int cellWidth, IEnumerable<Point> showPoints,
        UIWidget sceneBackground, BasicAnimation basicAnimantion, UIWidget boosterSprite = null) {
        var poss = new Dictionary<Point, int>();
        foreach (var p in showPoints) {
            poss[p] = 1;
        }

        // Create new table render
        tex = tableTextures.tutorialSprite.texture;
        mainTexture = tex;

        // Setup some internal variables based on params
        int tw = newTable.width;
        int th = newTable.height;
        table = newTable;
        cell_width = cellWidth;

        var v = basicAnimantion.tableRendererWidget.worldCorners;
        var loc = transform.InverseTransformVector(v[0]);
        backgroundOffset = new Vector2(loc.x+sceneBackground.width*0.5f, loc.y+sceneBackground.height*0.5f);

        Vector2 localEnd = new Vector2(backgroundOffset.x+cellWidth*tw, backgroundOffset.y+cellWidth*th);

        for (var i = 0; i < tw; i++)
        {
            for (var j = 0; j < th; j++)
            {
                var p = new Point(i, j);
                if (!poss.ContainsKey(p))
                {
                    drawBorder(TableTextures.TutorialFill, i, j);
                }
            }
        }


        if (boosterSprite != null) {
            // Booster sides are taken relative to the board widget; in NGUI's GetSides order [0]
            // is the left side and [3] the bottom, giving the booster's left x and bottom y.
            var boosterSides = boosterSprite.GetSides(basicAnimantion.tableRendererWidget.gameObject.transform);
            float boosterStartX = backgroundOffset.x + boosterSides[0].x;
            float boosterStartY = backgroundOffset.y + boosterSides[3].y;
            float boosterEndY = boosterStartY + boosterSprite.height;

            // The left strip is split into four pieces around the booster: left of it at full
            // height, above it, right of it at its own height, and below it. All of them end at
            // backgroundOffset.x, so the hole is cut only within the strip left of the board.
            drawFiller(TableTextures.TutorialFill, new Vector4(-5, -5, boosterStartX, sceneBackground.height + 5));
            drawFiller(TableTextures.TutorialFill, new Vector4(boosterStartX, boosterEndY, backgroundOffset.x, sceneBackground.height + 5));
            drawFiller(TableTextures.TutorialFill, new Vector4(boosterStartX + boosterSprite.width, boosterStartY, backgroundOffset.x, boosterEndY));
            drawFiller(TableTextures.TutorialFill, new Vector4(boosterStartX, -5, backgroundOffset.x, boosterStartY));
        } else {
            drawFiller(TableTextures.TutorialFill, new Vector4(-5, -5, backgroundOffset.x, sceneBackground.height + 5));
        }

        // Below, above and right strips as in createInvertedTable, with the 5-pixel margin.
        drawFiller(TableTextures.TutorialFill, new Vector4(backgroundOffset.x, -5, localEnd.x, backgroundOffset.y));
        drawFiller(TableTextures.TutorialFill, new Vector4(backgroundOffset.x, localEnd.y, localEnd.x, sceneBackground.height + 5));
        drawFiller(TableTextures.TutorialFill, new Vector4(localEnd.x, -5, sceneBackground.width + 5, sceneBackground.height + 5));
    }

  // Prepares textures from texture atlases etc
  void prepairTextures() {

    // Select texture
    tex = tableTextures.tableSprite.texture;
    // Normal tables use the table atlas, while the inverted variants switch to the tutorial
    // sprite's texture.
    mainTexture = tex;
  }

  /// <summary>
  /// A null table returns before anything is changed.
  /// </summary>
  public void createNormalTable (Table newTable, int cellWidth, bool holes_inside)
  {
    if (newTable == null)
      return;

    prepairTextures();


    // Setup some internal variables based on params
    int tw = newTable.width;
    int th = newTable.height;
    table = newTable;
    cell_width = cellWidth;

    // Above
    Point Up = new Point(newTable.direction_rotateAnchorPoint(new Vector2(0,1)));
    // Below
    Point Down = new Point(newTable.direction_rotateAnchorPoint(new Vector2(0,-1)));
    // Left
    Point Left = new Point(newTable.direction_rotateAnchorPoint(new Vector2(-1,0)));
    // Right
    Point Right = new Point(newTable.direction_rotateAnchorPoint(new Vector2(1,0)));

    // Runs one cell beyond each edge so the ring around the board can receive border pieces.
    for (var i = -1; i <= tw; i+=1)
    {
      for (var j = -1; j <= th; j+=1) {
        // && binds tighter than ||: a tile is drawn when the cell is showable, or when
        // holes_inside is false and the cell lies inside the board. Parity alternates tiles, e.g.
        // (0,0) gets ActiveOdd and (1,0) ActiveEven.
        if (isShowableCell(i, j) || !holes_inside && j != -1 && i != -1 && j != th && i != tw) {
            if ((i + j) % 2 == 0)
              drawBorder(TableTextures.ActiveOdd, i, j);
            else
              drawBorder(TableTextures.ActiveEven, i, j);
        } else {

          // Neighbor offsets come from the rotated direction points, so U means above in the
          // board's rotated frame.
          bool U = isShowableCell(i+Up.x, j+Up.y),
          D = isShowableCell(i+Down.x, j+Down.y),
          L = isShowableCell(i+Left.x, j+Left.y),
          R = isShowableCell(i+Right.x, j+Right.y),
          L_U = isShowableCell(i+Left.x+Up.x, j+Left.y+Up.y),
          R_U = isShowableCell(i+Right.x+Up.x, j+Right.y+Up.y),
          L_D = isShowableCell(i+Left.x+Down.x, j+Left.y+Down.y),
          R_D = isShowableCell(i+Right.x+Down.x, j+Right.y+Down.y);


          // A showable cell above gets a straight edge; each side then adds an inner corner if
          // that side also shows, or an end piece chosen by the diagonal: aBorder when the
          // diagonal is hidden, sBorder when it shows.
          if(U) {
            drawBorder(TableTextures.topBorder.S, i, j);
              if(L) {

                drawBorder(TableTextures.innerBorder.WN, i , j);

              }

              if(!L) {

                if(!L_U) {
                  drawBorder(TableTextures.aBorder.SW, i , j);
                } else {
                  drawBorder(TableTextures.sBorder.SW, i , j);
                }
              }
              if(!R) {

                if(!R_U) {
                  drawBorder(TableTextures.aBorder.SE, i , j);
                } else {

                  drawBorder(TableTextures.sBorder.SE, i , j);
                }

              }
          }

          // The left, down and right cases mirror the up case with the matching edge, inner corner
          // and diagonal checks, so one cell can stack several pieces.
          if(L) {
            drawBorder(TableTextures.topBorder.E, i, j);
              if(D) {
                drawBorder(TableTextures.innerBorder.SW, i , j );

              }
              if(!D) {
                if(!L_D) {
                  drawBorder(TableTextures.aBorder.ES, i, j);
                } else {
                  drawBorder(TableTextures.sBorder.ES, i, j);
                }

              }
              if(!U) {
                if(!L_U){
                  drawBorder(TableTextures.aBorder.EN, i, j);
                } else {
                  drawBorder(TableTextures.sBorder.EN, i, j);
                }
              }
            }
          if(D) {
            drawBorder(TableTextures.topBorder.N, i, j);
              if(R) {
                drawBorder(TableTextures.innerBorder.ES, i , j);
              }
              if(!R) {
                if(!R_D) {
                  drawBorder(TableTextures.aBorder.NE, i , j );
                } else {
                  drawBorder(TableTextures.sBorder.NE, i , j );
                }
              }
              if(!L) {
                if(!L_D) {
                  drawBorder(TableTextures.aBorder.NW, i , j );
                } else {
                  drawBorder(TableTextures.sBorder.NW, i , j );
                }
              }
          }
          if(R) {
            drawBorder(TableTextures.topBorder.W, i , j );
              if(U) {
                drawBorder(TableTextures.innerBorder.NE, i , j);
              }
              if(!U) {
                if(!R_U) {
                  drawBorder(TableTextures.aBorder.WN, i, j);
                } else {
                  drawBorder(TableTextures.sBorder.WN, i, j);
                }
              }
              if(!D) {
                if(!R_D) {
                  drawBorder(TableTextures.aBorder.WS, i, j);
                } else {
                  drawBorder(TableTextures.sBorder.WS, i, j);
                }
              }
          }

          // Outer corners appear when only the diagonal shows, e.g. D and L hidden with L_D shown
          // draws outerAngle.NE.
          if(!D && !L && L_D) {
            drawBorder(TableTextures.outerAngle.NE, i , j );

          }
          if(!D && !R && R_D) {
            drawBorder(TableTextures.outerAngle.WN , i, j);
          }

          if(!U && !L && L_U) {
            drawBorder(TableTextures.outerAngle.ES , i, j);
          }
          if(!U && !R && R_U) {
            drawBorder(TableTextures.outerAngle.SW , i, j);
          }
        }

      }
    }

  }
}
