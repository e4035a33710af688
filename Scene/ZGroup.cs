/*
 * Draw groups for layered scenes: LayeredScene creates one layer per group, indexed by the group's
 * integer value, and draws the layers in ascending index.
 */
using System.Diagnostics;
using UnityEngine;
using Util;

namespace Scene
{
public sealed class ZGroup : CustomEnum<ZGroup>
{
  // Enum Members
  public static readonly ZGroup BACKGROUND = new ZGroup("Background");
  public static readonly ZGroup GRID       = new ZGroup("Grid");
  public static readonly ZGroup CHIPS      = new ZGroup("Chips");
  public static readonly ZGroup DEFAULT    = new ZGroup("Default");
  /// <summary>
  /// Aliases such as DECALS reuse an existing instance instead of creating a group, so they share
  /// that group's layer and draw together with it.
  /// </summary>
  public static readonly ZGroup DECALS     = DEFAULT;
  
  public static readonly ZGroup RANGE_OVERLAYS  = new ZGroup("RangeOverlays");
  public static readonly ZGroup BASE_BOTTOM = new ZGroup("BaseBottom");
  public static readonly ZGroup TOWERS_SHADOW = BASE_BOTTOM;
  public static readonly ZGroup PARTICLES  = new ZGroup("Particles");
  public static readonly ZGroup BORDERS    = new ZGroup("Borders");
  public static readonly ZGroup UNITS      = new ZGroup("Units");
  public static readonly ZGroup SHIELDS    = new ZGroup("Shields");
  public static readonly ZGroup BASE_TOP = new ZGroup("BaseTop");
  public static readonly ZGroup TOWERS    = BASE_TOP;
  public static readonly ZGroup FLYING_UNITS    = new ZGroup("FlyingUnits");
  public static readonly ZGroup TOWER_OVERLAYS = new ZGroup("TowerOverlays");
  public static readonly ZGroup MAP_BTN_ID = TOWER_OVERLAYS;
  public static readonly ZGroup LIFEBARS = new ZGroup("Lifebars");
  public static readonly ZGroup MSG_LOG = LIFEBARS;
  public static readonly ZGroup ENERGY = new ZGroup("Energy");
  public static readonly ZGroup FOG_OF_WAR = ENERGY;
  public static readonly ZGroup CELL_SELECTION = new ZGroup("CellSelection");
  public static readonly ZGroup OVERLAY = new ZGroup("Overlay");
  internal static readonly ZGroup DEBUG = new ZGroup( "Debug" );
  /// <summary>
  /// LayeredScene uses the integer value of SIZE as its layer count, and SIZE is built unnamed
  /// after every other group.
  /// </summary>
  public static readonly ZGroup SIZE       = new ZGroup();
  
  private ZGroup() : base( null )
  {
  }
  
  private ZGroup( string name ) : base(name)
  {
  }
}
}
