/*
 * Fixed set of viewport kinds, each giving a design-space view box, a scene type, a bounds box and
 * a background colour. Each named member's constructor registers it with its scene type. When
 * scale is true, the constructor also widens or heightens the box so its aspect ratio matches the
 * stage dims, keeping it centred on the design area. Boxes are then rounded outward to whole
 * units.
 */
using UnityEngine;
using Glitch;
using Limbo;
using Util;
using Math;

namespace Scene
{
public sealed class ViewportType : CustomEnum<ViewportType>
{
  /// <summary>
  /// Static fields initialise in textual order, so this field must stay above the members whose
  /// constructors read it.
  /// </summary>
  public static readonly Math.AABBox DEFAULT_DIMS = EngineConstants.Instance.DEFAULT_SCREEN_DIMS;
  
  // Enum Members
  public static readonly ViewportType COMBAT_AREA     = new ViewportType( "COMBAT",
                                                                          new Math.AABBox( 0, 480, 0, 320 ), 
                                                                          SceneType.COMBAT,
                                                                          Math.AABBox.UNLIMITED,
                                                                          ColorUtil.VERY_DARK_GREY,
                                                                          true );
  public static readonly ViewportType MENU            = new ViewportType("MENU",
                                                                          new Math.AABBox(0, 480, 0, 320),
                                                                          SceneType.MENU,
                                                                          Math.AABBox.UNLIMITED,
                                                                          ColorUtil.BLACK,
                                                                          true);
  public static readonly ViewportType WORLD_MAP       = new ViewportType("WORLD_MAP",
                                                                          new Math.AABBox(0, 480, 0, 320),
                                                                          SceneType.WORLD_MAP,
                                                                          Math.AABBox.UNLIMITED, 
                                                                          ColorUtil.CreateColor(0xFF1B1B1B),
                                                                          true);
  public static readonly ViewportType WORLD_MAP_HUD   = new ViewportType("WORLD_MAP_HUD",
                                                                          new Math.AABBox(0, 480, 0, 320),
                                                                          SceneType.WORLD_MAP_HUD,
                                                                          Math.AABBox.UNLIMITED, 
                                                                          ColorUtil.CLEAR,
                                                                          true);
  public static readonly ViewportType OVERLAY         = new ViewportType("OVERLAY",
                                                                         new Math.AABBox(0, 480, 0, 320),
                                                                         SceneType.OVERLAY,
                                                                         Math.AABBox.UNLIMITED,
                                                                         ColorUtil.CLEAR,
                                                                         true);
  public static readonly ViewportType WINDOWS         = new ViewportType("WINDOWS",
                                                                         new Math.AABBox(0, 480, 0, 320),
                                                                         SceneType.WINDOWS,
                                                                         Math.AABBox.UNLIMITED,
                                                                         ColorUtil.CLEAR,
                                                                         true);
  /// <summary>
  /// The unnamed SIZE member is built by the parameterless constructor and keeps default fields.
  /// </summary>
  public static readonly ViewportType SIZE            = new ViewportType();
  /// <summary>
  /// COVER is the kind for which Camera adds a GUILayer.
  /// </summary>
  internal static readonly ViewportType COVER          = new ViewportType( "COVER",
                                                                          new Math.AABBox( 0, 480, 0, 320 ),
                                                                          SceneType.COVER,
                                                                          Math.AABBox.UNLIMITED,
                                                                          ColorUtil.CLEAR,
                                                                          true );
  
  internal Math.AABBox dims_;
  internal Math.AABBox bounds_;
  internal Color bgColor_;
  internal SceneType sceneType_;
  
  // Methods
  private ViewportType() : base( null )
  {
  }
  
  private ViewportType( string name,
                        Math.AABBox dims,
                        SceneType sceneType,
                        Math.AABBox bounds,
                        Color bgColor,
                        bool scale  ) : base(name)
  {
    // Only named members are configured; a null name leaves every field at its default.
    if( name != null )
    {
      dims_      = dims;
      sceneType_ = sceneType;
      bounds_    = bounds;
      bgColor_   = bgColor;
      // Every named member registers here, so SceneType.getViewportTypes lists them in declaration
      // order.
      sceneType_.registerViewportType( this );

      if(scale == true)
      {
        // Stage dims are read during static initialisation, so SceneMgr.Instance must be usable
        // when this type is first touched.
        Math.AABBox stageDims = SceneMgr.Instance.getStageDims();
        float stageRatio      = stageDims.width_ / stageDims.height_;
        float designedRatio   = DEFAULT_DIMS.width_ / DEFAULT_DIMS.height_;
        float factor;
        // A wider stage stretches the horizontal extent, and a taller or equal one stretches the
        // vertical; equal ratios give a factor of 1 and an offset of 0, leaving the box unchanged.
        if( stageRatio > designedRatio )
        {
          factor       = stageRatio / designedRatio;
          dims_.l_    *= factor;
          dims_.r_    *= factor;
          // Scaling from the origin moves the centre, and this offset shifts it back: with a
          // 480-by-320 design, a box from 0 to 480 across and a 16:9 stage, the factor is about
          // 1.185, r_ becomes about 568.9, and the offset is about 44.4, so the box spans about
          // -44.4 to 524.4 around the same centre of 240.
          float offset = ( factor - 1.0f ) * DEFAULT_DIMS.width_ * 0.5f;

          dims_.l_      -= offset;
          dims_.r_      -= offset;
        }
        else
        {
          factor       = designedRatio / stageRatio;
          dims_.t_    *= factor;
          dims_.b_    *= factor;
          // The same correction applies vertically, using the design height.
          float offset = ( factor - 1.0f ) * DEFAULT_DIMS.height_ * 0.5f;
          dims_.t_      -= offset;
          dims_.b_      -= offset;
        }
      }

      // Make sure the viewport will be centered, and real
      // sizes will not introduce any black margins
      dims_.reset( Mathf.Floor( dims_.l_ ),
                   Mathf.Ceil( dims_.r_ ),
                   Mathf.Floor( dims_.t_ ),
                   Mathf.Ceil( dims_.b_ ) );

      // Bounds are rounded outward like the dims, so a span of -44.4..524.4 would become -45..525;
      // this gives the view box and the bounds compared in clampToBounds whole-unit edges.
      bounds_.reset( Mathf.Floor( bounds_.l_ ),
                     Mathf.Ceil( bounds_.r_ ),
                     Mathf.Floor( bounds_.t_ ),
                     Mathf.Ceil( bounds_.b_ ) );
    }

  }

  public Math.AABBox getDims()
  {
    return dims_;
  }
  
  
  public SceneType getSceneType()
  {
    return sceneType_;
  }
  
  public Color getBackgroundColor()
  {
    return bgColor_;
  }
}
}
