/*
 * A Unity component whose constructor, lifecycle callbacks and initialize method all have empty
 * bodies, so its only working code is aotCompilerHelper. That method calls generic helpers with
 * concrete type arguments and discards every result. It covers Util.ReflectionUtil.SetVarByName
 * for pairs of a class and a value type, the LoadableList and LoadableCustomEnum helpers for each
 * element type, and Util.ListUtil.Reset on one Color32 array reached both directly and through
 * IList. The class keeps no fields, so there is no shared state and no required call order.
 */
using UnityEngine;

using System.Collections;

using Loading;
using Game;
using Scene;
using Ragdoll;
using Gfx;

using Vector2List = System.Collections.Generic.List< UnityEngine.Vector2 >;
using MapDataList = System.Collections.Generic.List< Game.MapData >;
using HitHandlerList = System.Collections.Generic.List< Game.HitHandler >;
using DeathHandlerList = System.Collections.Generic.List< Game.DeathHandler >;
using DescriptionList = System.Collections.Generic.List< Game.Description >;
using StatAlterationList = System.Collections.Generic.List< Game.StatAlteration >;
using StatEffectHandlerList = System.Collections.Generic.List< Game.StatEffectHandler >;
using CollisionShapeList = System.Collections.Generic.List< Collision.CollisionShape >;

public class GameLoop : MonoBehaviour
{
	/// <summary>
	/// Empty public constructor; Unity creates components itself through AddComponent or scene
	/// loading rather than with new, so per-instance setup goes in the lifecycle callbacks below.
	/// </summary>
	public GameLoop()
	{
	}
	
	/// <summary>
	/// Each line below names one exact generic instantiation, so the compiled output holds a direct
	/// reference to it. Under ahead-of-time compilation, as some Unity targets use, a generic
	/// instantiation that is only reached through reflection at run time has no generated code
	/// unless such a reference exists. Covering a further pairing of types takes another line of
	/// the same form.
	/// </summary>
	private void aotCompilerHelper()
	{
		// Every SetVarByName call here has the same argument shape: null first, a default of the
		// value type second (0, false, Vector2.zero, a default(...) or null), and string.Empty as
		// the name. Only the two type arguments change from line to line.
		Util.ReflectionUtil.SetVarByName< Sound.SoundMgr, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Ragdoll.RagdollParticleType, Math.Range >( null, default( Math.Range ), string.Empty );
		
		// The emitter classes mostly pair with float, bool, Vector2 and Math.Range.
		// ParticleEmitterPoint lists no float, and ParticleEmitterOuterShape takes Vector2List in
		// place of float.
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterCircle, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterCircle, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterCircle, Vector2 >( null, Vector2.zero, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterCircle, Math.Range >( null, default( Math.Range ), string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterOuterRectangle, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterOuterRectangle, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterOuterRectangle, Vector2 >( null, Vector2.zero, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterOuterRectangle, Math.Range >( null, default( Math.Range ), string.Empty );
		
		// ParticleType is the only class here paired with both string and ParticleEmitter, so its
		// value types span text, ranges, numbers, flags and an emitter reference.
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleType, string >( null, string.Empty, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleType, Math.Range >( null, default( Math.Range ), string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleType, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleType, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleType, Gfx.ParticleEmitter >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterPlane, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterPlane, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterPlane, Vector2 >( null, Vector2.zero, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterPlane, Math.Range >( null, default( Math.Range ), string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterPoint, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterPoint, Vector2 >( null, Vector2.zero, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterPoint, Math.Range >( null, default( Math.Range ), string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterRectangle, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterRectangle, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterRectangle, Vector2 >( null, Vector2.zero, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterRectangle, Math.Range >( null, default( Math.Range ), string.Empty );
		
		// Unity engine types such as Font, Material and Color appear as value types next to the
		// project's own types; reference types are passed null and structs their default.
		Util.ReflectionUtil.SetVarByName< Gfx.FontMgr, Font >( null, null, string.Empty );
		
		// The vector art definitions all share Color and int. The circle adds float and Vector2,
		// the rectangle adds Math.AABBox, and the shape adds Vector2List and bool.
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionCircle, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionCircle, Vector2 >( null, Vector2.zero, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionCircle, Color >( null, default( Color ), string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionCircle, int >( null, 0, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionRectangle, Math.AABBox >( null, default( Math.AABBox ), string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionRectangle, Color >( null, default( Color ), string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionRectangle, int >( null, 0, string.Empty );
		
		// Vector2List is the alias for List<Vector2> declared above the class. A List<Vector2> is
		// a distinct instantiation from Vector2 itself, so both forms are listed.
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionShape, Vector2List >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionShape, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionShape, Color >( null, default( Color ), string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.VectorArtDefinitionShape, int >( null, 0, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Gfx.GraphicAssemblyInfo, Gfx.Graphic >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterOuterShape, Vector2List >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterOuterShape, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterOuterShape, Vector2 >( null, Vector2.zero, string.Empty );
		Util.ReflectionUtil.SetVarByName< Gfx.ParticleEmitterOuterShape, Math.Range >( null, default( Math.Range ), string.Empty );
		
		// Graphic and SoundObj recur across the game classes (GameMgr, TowerMgr, Creature, Base,
		// Energy, Worker and others), and each class is listed once per value type it is paired
		// with.
		Util.ReflectionUtil.SetVarByName< Game.GameMgr, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.GameMgr, Sound.SoundObj >( null, null, string.Empty );
		
		// Passing null for DescriptionType compiles only because that type accepts null. The same
		// holds for StatType, StatEffectType and ZGroup further down, and all four also appear as
		// LoadableCustomEnum type arguments at the end.
		Util.ReflectionUtil.SetVarByName< Game.Description, Game.DescriptionType >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.Description, string >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.Description, Color >( null, default( Color ), string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.UiButton, Gfx.Graphic >( null, null, string.Empty );
		
		// The literal 0 converts to uint implicitly because it is a constant within the uint
		// range, so no cast is needed.
		Util.ReflectionUtil.SetVarByName< Game.TowerCost, uint >( null, 0, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.TowerCost, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.TowerMgr, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.TowerMgr, Sound.SoundObj >( null, null, string.Empty );
		
		// Configuration classes follow. AoE, Basic, Blink, Mine, MultiHit and Snipe pair float
		// with CombatProjectileFactory, and MultiHit adds int. Beam has only float, Caltrop, Drain
		// and Frost pair float with Color, and StatModConfiguration takes only a StatAlterer.
		Util.ReflectionUtil.SetVarByName< Game.AoEConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.AoEConfiguration, Game.CombatProjectileFactory >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.BasicConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.BasicConfiguration, Game.CombatProjectileFactory >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.BeamConfiguration, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.BlinkConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.BlinkConfiguration, Game.CombatProjectileFactory >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.CaltropConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.CaltropConfiguration, Color >( null, default( Color ), string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DrainConfiguration, Color >( null, default( Color ), string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DrainConfiguration, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.FrostConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.FrostConfiguration, Color >( null, default( Color ), string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.MineConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.MineConfiguration, Game.CombatProjectileFactory >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.MultiHitConfiguration, int >( null, 0, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.MultiHitConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.MultiHitConfiguration, Game.CombatProjectileFactory >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.SnipeConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.SnipeConfiguration, Game.CombatProjectileFactory >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatModConfiguration, Game.StatAlterer >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.Creature, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.Creature, Sound.SoundObj >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.CreaturePowerHeal, Gfx.Graphic >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.SpawningMgr, Sound.SoundObj >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.Base, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.Base, Math.Range >( null, default( Math.Range ), string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.Base, Sound.SoundObj >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.Energy, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.Energy, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.Energy, Sound.SoundObj >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.GameMap, Gfx.Graphic >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.Trophy, Gfx.Graphic >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.Worker, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.Worker, Sound.SoundObj >( null, null, string.Empty );
		
		// MapDataList aliases List<MapData>. MapData is also a LoadableList element type below, so
		// both the list type and the element helpers are listed.
		Util.ReflectionUtil.SetVarByName< Game.WorldMap, MapDataList >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.WorldMap, Sound.SoundObj >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.WorldMap, Material >( null, null, string.Empty );
		
		// CombatProjectileFactory appears as a value type for many configurations and handlers.
		// Here it is the first type argument, paired with CollisionShape, Behavior, and the
		// HitHandlerList and DeathHandlerList aliases.
		Util.ReflectionUtil.SetVarByName< Game.CombatProjectileFactory, Collision.CollisionShape >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.CombatProjectileFactory, Game.Behavior >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.CombatProjectileFactory, HitHandlerList >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.CombatProjectileFactory, DeathHandlerList >( null, null, string.Empty );
		
		// The behavior classes differ in their pairings. Beam takes Color and float, Instant only
		// Graphic, Persistent float, Graphic and bool, and Track float and bool.
		Util.ReflectionUtil.SetVarByName< Game.BehaviorBeam, Color >( null, default( Color ), string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.BehaviorBeam, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.BehaviorInstant, Gfx.Graphic >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.BehaviorPersistent, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.BehaviorPersistent, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.BehaviorPersistent, bool >( null, false, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.BehaviorTrack, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.BehaviorTrack, bool >( null, false, string.Empty );
		
		// Every death handler listed is paired with float. DeathHandlerGfx adds Graphic, bool and
		// ZGroup, and DeathHandlerProjectile adds bool, CombatProjectileFactory, int and
		// DescriptionList.
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerAoEDmg, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerDestroy, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerDmg, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerGfx, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerGfx, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerGfx, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerGfx, ZGroup >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerKnockback, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerKnockback, bool >( null, false, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerProjectile, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerProjectile, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerProjectile, Game.CombatProjectileFactory >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerProjectile, int >( null, 0, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerProjectile, DescriptionList >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerRagdollForcePush, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerStatAlterer, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerStatAlterer, Game.StatAlterer >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerStatEffect, Game.StatEffect >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerStatEffect, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.DeathHandlerTeleport, float >( null, 0.0f, string.Empty );
		
		// HitHandlerDmg, HitHandlerDoT, HitHandlerDrain and HitHandlerFrost are paired only with
		// float, while HitHandlerGfx takes Graphic and HitHandlerStatEffect takes StatEffect.
		Util.ReflectionUtil.SetVarByName< Game.HitHandlerDmg, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.HitHandlerDoT, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.HitHandlerDrain, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.HitHandlerFrost, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.HitHandlerGfx, Gfx.Graphic >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.HitHandlerStatEffect, Game.StatEffect >( null, null, string.Empty );
		
		// The stat types link to each other here. StatAlteration pairs with StatType and
		// StatModifier, StatAlterer with StatAlterationList, and StatEffect with StatEffectType,
		// StatEffectHandler and StatEffectHandlerList.
		Util.ReflectionUtil.SetVarByName< Game.StatAlteration, Game.StatType >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatAlteration, Game.StatModifier >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatAlterer, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatAlterer, StatAlterationList >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatEffect, Game.StatEffectType >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatEffect, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatEffect, Game.StatEffectHandler >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatEffect, StatEffectHandlerList >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatEffect, Game.StatEffectHandler >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatModifier, float >( null, 0.0f, string.Empty );
		
		// The stat effect handlers mirror the death handler pattern: float for most,
		// CombatProjectileFactory for the explosion and projectile ones, Graphic for the gfx one,
		// and StatAlterer on its own.
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerContaminate, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerExplosion, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerExplosion, Game.CombatProjectileFactory >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerGfx, Gfx.Graphic >( null, null, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerGfx, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerGfx, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerProjectile, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerProjectile, bool >( null, false, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerProjectile, Game.CombatProjectileFactory >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatEffectHandlerStatAlterer, Game.StatAlterer >( null, null, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.BounceConfiguration, float >( null, 0.0f, string.Empty );
		Util.ReflectionUtil.SetVarByName< Game.BounceConfiguration, int >( null, 0, string.Empty );
		
		// A closed generic type is its own owner type. CollidableObject is listed only with
		// StatAlterer as its argument, so any other argument needs its own line.
		Util.ReflectionUtil.SetVarByName< Collision.CollidableObject< Game.StatAlterer >, Collision.CollisionShape >( null, null, string.Empty );
		
		// The collision shape classes all pair with Vector2, and CollisionCircle is also paired
		// with float.
		Util.ReflectionUtil.SetVarByName< Collision.CollisionCircle, Vector2 >( null, Vector2.zero, string.Empty );
		Util.ReflectionUtil.SetVarByName< Collision.CollisionCircle, float >( null, 0.0f, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Collision.CollisionPoint, Vector2 >( null, Vector2.zero, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Collision.CollisionRay, Vector2 >( null, Vector2.zero, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Collision.CollisionTriangle, Vector2 >( null, Vector2.zero, string.Empty );
		
		Util.ReflectionUtil.SetVarByName< Game.StatAlterer, Collision.CollisionShape >( null, null, string.Empty );
		
		// Loadable classes and lists
		LoadableList loadableList = new LoadableList();
		// The same ten element types go, in the same order, through loadHelper,
		// iterativeLoadHelper, getValueHelper and iterativeGetValueHelper. Keeping the order
		// identical lets the four blocks be compared line by line.
		loadableList.loadHelper< ParticleType >( null, null );
		loadableList.loadHelper< Vector2 >( null, null );
		loadableList.loadHelper< GraphicAssemblyInfo >( null, null );
		loadableList.loadHelper< MapData >( null, null );
		loadableList.loadHelper< HitHandler >( null, null );
		loadableList.loadHelper< DeathHandler >( null, null );
		loadableList.loadHelper< Team >( null, null );
		loadableList.loadHelper< Game.StatAlteration >( null, null );
		loadableList.loadHelper< Game.StatEffectHandler >( null, null );
		loadableList.loadHelper< Collision.CollisionShape >( null, null );
		
		// iterativeLoadHelper takes the same two null arguments as loadHelper, so each element
		// type now has two load instantiations.
		loadableList.iterativeLoadHelper< ParticleType >( null, null );
		loadableList.iterativeLoadHelper< Vector2 >( null, null );
		loadableList.iterativeLoadHelper< GraphicAssemblyInfo >( null, null );
		loadableList.iterativeLoadHelper< MapData >( null, null );
		loadableList.iterativeLoadHelper< HitHandler >( null, null );
		loadableList.iterativeLoadHelper< DeathHandler >( null, null );
		loadableList.iterativeLoadHelper< Team >( null, null );
		loadableList.iterativeLoadHelper< Game.StatAlteration >( null, null );
		loadableList.iterativeLoadHelper< Game.StatEffectHandler >( null, null );
		loadableList.iterativeLoadHelper< Collision.CollisionShape >( null, null );
		
		// The value helpers take no arguments, so only the type argument distinguishes each call.
		loadableList.getValueHelper< ParticleType >();
		loadableList.getValueHelper< Vector2 >();
		loadableList.getValueHelper< GraphicAssemblyInfo >();
		loadableList.getValueHelper< MapData >();
		loadableList.getValueHelper< HitHandler >();
		loadableList.getValueHelper< DeathHandler >();
		loadableList.getValueHelper< Team >();
		loadableList.getValueHelper< Game.StatAlteration >();
		loadableList.getValueHelper< Game.StatEffectHandler >();
		loadableList.getValueHelper< Collision.CollisionShape >();
		
		loadableList.iterativeGetValueHelper< ParticleType >();
		loadableList.iterativeGetValueHelper< Vector2 >();
		loadableList.iterativeGetValueHelper< GraphicAssemblyInfo >();
		loadableList.iterativeGetValueHelper< MapData >();
		loadableList.iterativeGetValueHelper< HitHandler >();
		loadableList.iterativeGetValueHelper< DeathHandler >();
		loadableList.iterativeGetValueHelper< Team >();
		loadableList.iterativeGetValueHelper< Game.StatAlteration >();
		loadableList.iterativeGetValueHelper< Game.StatEffectHandler >();
		loadableList.iterativeGetValueHelper< Collision.CollisionShape >();
		
		// createLoadableObject covers eight of the ten element types. The other two have their own
		// creators below: Team through createLoadableCustomEnum and Vector2 through
		// createLoadable.
		loadableList.createLoadableObject< ParticleType >( null );
		loadableList.createLoadableObject< GraphicAssemblyInfo >( null );
		loadableList.createLoadableObject< MapData >( null );
		loadableList.createLoadableObject< HitHandler >( null );
		loadableList.createLoadableObject< DeathHandler >( null );
		loadableList.createLoadableObject< Game.StatAlteration >( null );
		loadableList.createLoadableObject< Game.StatEffectHandler >( null );
		loadableList.createLoadableObject< Collision.CollisionShape >( null );
		
		loadableList.createLoadableCustomEnum< Team >( null );
		
		// Vector2 is a Unity struct and cannot be null, so createLoadable receives an actual value
		// here.
		loadableList.createLoadable< Vector2 >( Vector2.zero );
		
		// Loadable custom enums
		LoadableCustomEnum loadableCustomEnum = new LoadableCustomEnum();
		// Five custom enum types go through LoadableCustomEnum.loadHelper. Team matches the
		// LoadableList calls above, and the other four also appear as SetVarByName value types.
		loadableCustomEnum.loadHelper< Team >( null, null );
		loadableCustomEnum.loadHelper< Game.DescriptionType >( null, null );
		loadableCustomEnum.loadHelper< ZGroup >( null, null );
		loadableCustomEnum.loadHelper< Game.StatType >( null, null );
		loadableCustomEnum.loadHelper< Game.StatEffectType >( null, null );
		
		// C# generic type method handling fixes
		Color32[] colors = new Color32[ 5 ];
		// colors holds five default Color32 values. This call sees its argument as Color32[]. The
		// next call passes the same array through an IList<Color32> variable, so the compiler
		// resolves the two Reset calls against two different static types even though both refer
		// to one array.
		Util.ListUtil.Reset< Color32 >( colors, new Color32() );
		System.Collections.Generic.IList< Color32 > colorList = colors;
		Util.ListUtil.Reset< Color32 >( colorList, new Color32() );
	}

	/// <summary>
	/// Start, OnEnable, OnDestroy and Update are Unity messages found by name, so they are called
	/// even though they are private. All four bodies are empty, so the component adds no start-up,
	/// enable-time or teardown behavior.
	/// </summary>
	void Start() 
	{
	}

	void OnEnable()
	{
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Unity calls a declared Update every frame even when its body is empty.
	/// </summary>
	void Update() 
	{
	}
	
	/// <summary>
	/// initialize has an empty body, so calling it has no effect.
	/// </summary>
	private void initialize()
	{
	}
}
