/*
 * Named scene categories, each tied to the Unity layer of the same name and to the viewport types
 * that render it.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;

namespace Scene
{
public sealed class SceneType : CustomEnum<SceneType>
{

  // Enum Members
  public static readonly SceneType MAIN  = new SceneType("MAIN");
  public static readonly SceneType MENU  = new SceneType("MENU");
  public static readonly SceneType OVERLAY  = new SceneType("OVERLAY");
  public static readonly SceneType WINDOWS  = new SceneType("WINDOWS");
  public static readonly SceneType COMBAT  = new SceneType("COMBAT");
  public static readonly SceneType WORLD_MAP = new SceneType("WORLD_MAP");
  public static readonly SceneType WORLD_MAP_HUD = new SceneType("WORLD_MAP_HUD");
  public static readonly SceneType SIZE  = new SceneType(null);
  internal static readonly SceneType COVER  = new SceneType("COVER");
  
  internal int cullingMask_;
  internal int layer_;
  
  internal List<ViewportType> viewportTypes_ = new List<ViewportType>();
  
  public SceneType(string name) : base(name)
  {
    layer_       = LayerMask.NameToLayer( name );
    // The culling mask is the single bit for that layer, so a camera using it sees only objects on
    // this layer.
    cullingMask_ = 1 << layer_;
  }

  internal void registerViewportType(ViewportType vType)
  {
    viewportTypes_.Add( vType );
  }

  public List<ViewportType> getViewportTypes()
  {
    // A copy is returned so callers cannot change the registry that ViewportType constructors
    // fill.
    return new List<ViewportType>( viewportTypes_ );
  }
}
}
