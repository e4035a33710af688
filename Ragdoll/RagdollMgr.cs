/*
 * Simulates and draws the ragdoll particles in one shared mesh, as a singleton scene object.
 * Particle objects, AABB obstacles and magnets sit in circular lists headed by sentinels, and
 * shape obstacles live in a collision tree. updateGraphics advances each object, resolves each
 * particle against obstacles, shapes and magnets, then trims totals to the graphic level's hard
 * and soft limits. render packs the particles into triangles. Four AABB walls fence the bounds,
 * and setBounds rebuilds them, so bounds changes must go through it.
 */
using Util;
using Gfx;
using Math;
using Scene;
using Collision;
using UnityEngine;
using Loading;


namespace Ragdoll
{
   /**
    * Ragdoll particle manager.
    */
   public class RagdollMgr : SceneObject
   {
      private static Shader DEFAULT_SHADER = Shader.Find( "Sprites/Default" );

      /// <summary>
      /// The constructor is private and Clone throws, so code outside the class cannot make a
      /// second manager.
      /// </summary>
      public static readonly RagdollMgr Instance = new RagdollMgr();

      private const float MIN_PUSH_FORCE = 20;
      private const float SPD_ATTENUATION_LIMIT = 250;

      /// <summary>
      /// currParticle_ and currParticleShape_ hand the particle under test to onCollision, which
      /// the tree calls with only the obstacle.
      /// </summary>
      private RagdollParticle currParticle_;
      private CollisionPoint currParticleShape_ = new CollisionPoint( Vector2Util.ZERO );
      private CollisionTree<RagdollObstacleShape> shapeObstacleTree_ = new CollisionTree<RagdollObstacleShape>( false );

      /// <summary>
      /// Sentinel list heads. New entries are added before the head, so lists run in creation order
      /// from next_.
      /// </summary>
      private RagdollMagnet magnets_ = new RagdollMagnet();
      private RagdollObstacleAABB obstacles_ = new RagdollObstacleAABB();
      private RagdollParticleObject objects_ = RagdollParticleObject.DUMMY;

      internal RagdollGraphicLevel graphicLvl_;

      /// <summary>
      /// Scratch vectors shared by the force and collision methods. Each method writes axis_ before
      /// reading it, so no value carries between calls.
      /// </summary>
      private Vector2 axis_;
      private Vector2 pos_;
      private AABBox bounds_;

      private RagdollObstacle lWall_;
      private RagdollObstacle rWall_;
      private RagdollObstacle tWall_;
      private RagdollObstacle bWall_;

      private VectorArt sideWallArt_;
      private VectorArt topWallArt_;

      private GraphicSceneObject lWallObj_;
      private GraphicSceneObject rWallObj_;
      private GraphicSceneObject tWallObj_;
      private GraphicSceneObject bWallObj_;

      /// <summary>
      /// Mesh buffers reused across frames. render grows them when the particle count needs more
      /// room.
      /// </summary>
      private Vector2[] uvs_ = new Vector2[0];
      private Color32[] colors_ = new Color32[0];
      private Vector3[] vertices_ = new Vector3[0];
      private int[] indices_ = new int[0];

      internal GameObject gameObj_;
      private Mesh mesh_;

      /// <summary>
      /// Builds the renderer only in game mode. It then creates the four wall obstacles and their
      /// black border graphics, and registers the walls and then itself with SceneMgr.
      /// </summary>
      private RagdollMgr() : base( SceneType.COMBAT, ZGroup.PARTICLES ) {
         if( EditorUtilWrapper.IN_GAME_MODE ) {
            gameObj_ = new GameObject( "RagdollMgr", typeof(MeshRenderer), typeof(MeshFilter) );

            Renderer rend = gameObj_.GetComponent<Renderer>();
            MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();

            mesh_ = meshFilter.mesh;
            rend.material = new Material( DEFAULT_SHADER );
            rend.material.mainTexture = ColorUtil.GetColorTexture( ColorUtil.WHITE );
            rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            rend.receiveShadows = false;

            setGameObjRef( gameObj_ );
         }

         // The left wall spans from float.MinValue to bounds_.l_ across every height. The right,
         // top and bottom walls cover the other sides the same way, so only the bounds stay open
         // to particles.
         AABBox b = new AABBox( float.MinValue, bounds_.l_, float.MinValue, float.MaxValue );
         lWall_ = createRagdollObstacle( b );

         b.reset( bounds_.r_, float.MaxValue, float.MinValue, float.MaxValue );
         rWall_ = createRagdollObstacle( b );

         b.reset( float.MinValue, float.MaxValue, float.MinValue, bounds_.t_ );
         tWall_ = createRagdollObstacle( b );

         b.reset( float.MinValue, float.MaxValue, bounds_.b_, float.MaxValue );
         bWall_ = createRagdollObstacle( b );

         sideWallArt_ = new VectorArt( -250, 250, -1000, 1000, ColorUtil.CLEAR, 0, ColorUtil.BLACK );
         topWallArt_ = new VectorArt( -1000, 1000, -250, 250, ColorUtil.CLEAR, 0, ColorUtil.BLACK );

         lWallObj_ = new GraphicSceneObject( sideWallArt_, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.BORDERS );
         rWallObj_ = new GraphicSceneObject( sideWallArt_, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.BORDERS );
         tWallObj_ = new GraphicSceneObject( topWallArt_, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.BORDERS );
         bWallObj_ = new GraphicSceneObject( topWallArt_, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.BORDERS );

         SceneMgr.Instance.addSceneObject( lWallObj_ );
         SceneMgr.Instance.addSceneObject( rWallObj_ );
         SceneMgr.Instance.addSceneObject( tWallObj_ );
         SceneMgr.Instance.addSceneObject( bWallObj_ );

         // Each wall graphic is centred half its art width or height outside the bounds edge, so
         // its inner edge lies on that edge.
         Vector2 pos = new Vector2( bounds_.l_ - sideWallArt_.width_*0.5f, bounds_.center_.y );

         lWallObj_.moveTo( pos );
         pos.x = bounds_.r_ + sideWallArt_.width_*0.5f;
         rWallObj_.moveTo( pos );
         pos.x = bounds_.center_.x;
         pos.y = bounds_.t_ - topWallArt_.height_*0.5f;
         tWallObj_.moveTo( pos );
         pos.y = bounds_.b_ + topWallArt_.height_*0.5f;
         this.bWallObj_.moveTo( pos );

         SceneMgr.Instance.addSceneObject( this );
      }

      public void setGraphicLevel( RagdollGraphicLevel level ) {
         this.graphicLvl_ = level;
      }

      public RagdollGraphicLevel getGraphicLevel() {
         return this.graphicLvl_;
      }

      public void setBounds( AABBox bounds, SceneType sceneType ) {
         setBounds( bounds, sceneType, null, true );
      }

      public void setBounds( AABBox bounds, SceneType sceneType, ZGroup zGroup ) {
         setBounds( bounds, sceneType, zGroup, true );
      }

      /// <summary>
      /// The old walls are freed before the new ones are made; otherwise they would stay in the
      /// obstacle list and keep pushing particles. A null zGroup leaves the wall graphics' z-group
      /// as it was.
      /// </summary>
      public void setBounds( AABBox bounds, SceneType sceneType, ZGroup zGroup, bool showBounds ) {
         this.bounds_ = bounds;
         setSceneType( sceneType );

         lWall_.free();
         rWall_.free();
         tWall_.free();
         bWall_.free();

         AABBox b = new AABBox( float.MinValue, bounds_.l_, float.MinValue, float.MaxValue );
         lWall_ = createRagdollObstacle( b );

         b.reset( bounds_.r_, float.MaxValue, float.MinValue, float.MaxValue );
         rWall_ = createRagdollObstacle( b );

         b.reset( float.MinValue, float.MaxValue, float.MinValue, bounds_.t_ );
         tWall_ = createRagdollObstacle( b );

         b.reset( float.MinValue, float.MaxValue, bounds_.b_, float.MaxValue );
         bWall_ = createRagdollObstacle( b );

         Vector2 pos = new Vector2( bounds_.l_ - sideWallArt_.width_*0.5f, bounds.center_.y );

         lWallObj_.moveTo( pos );
         pos.x = bounds_.r_ + sideWallArt_.width_*0.5f;
         rWallObj_.moveTo( pos );
         pos.x = bounds_.center_.x;
         pos.y = bounds_.t_ - topWallArt_.height_*0.5f;
         tWallObj_.moveTo( pos );
         pos.y = bounds_.b_ + topWallArt_.height_*0.5f;
         bWallObj_.moveTo( pos );

         if( zGroup != null ) {
            lWallObj_.setZGroup( zGroup );
            rWallObj_.setZGroup( zGroup );
            tWallObj_.setZGroup( zGroup );
            bWallObj_.setZGroup( zGroup );
         }

         lWallObj_.setVisible( showBounds );
         rWallObj_.setVisible( showBounds );
         tWallObj_.setVisible( showBounds );
         bWallObj_.setVisible( showBounds );
      }

      public AABBox getBounds() {
         return this.bounds_;
      }

      public bool insideBounds( Vector2 pos ) {
         return this.bounds_.containsPos( pos );
      }

      /// <summary>
      /// Returns true only when the boxes overlap by more than one unit on both axes. For example,
      /// bounds_.r_ = 100 against bounds.l_ = 99.5 gives 0.5, so the result is false.
      /// </summary>
      public bool collidesWithBounds( AABBox bounds ) {
         if( bounds_.r_ - bounds.l_ <= 1 )
            return false;
         if( bounds.r_ - bounds_.l_ <= 1 )
            return false;
         if( bounds_.b_ - bounds.t_ <= 1 )
            return false;
         if( bounds.b_ - bounds_.t_ <= 1 )
            return false;

         return true;
      }

      /// <summary>
      /// Appends to the magnet list. The magnet acts in each later updateGraphics until free() is
      /// called.
      /// </summary>
      public RagdollMagnet createRagdollMagnet( Vector2 pos, float radius, float force ) {
         RagdollMagnet m = new RagdollMagnet( pos, radius, force );

         this.magnets_.addBefore( m );

         return m;
      }

      public RagdollObstacle createRagdollObstacle( AABBox bounds ) {
         RagdollObstacleAABB o = new RagdollObstacleAABB( bounds );

         this.obstacles_.addBefore( o );

         return o;
      }

      /// <summary>
      /// Shape obstacles go into the collision tree rather than the AABB list, so collideWithShapes
      /// reaches them through tree queries.
      /// </summary>
      public RagdollObstacle createRagdollObstacle( CollisionShape shape ) {
         RagdollObstacleShape o = new RagdollObstacleShape( shape );

         this.shapeObstacleTree_.addObject( o );

         return o;
      }

      public RagdollParticleObject createRagdollParticleObject( RagdollParticleType type ) {
         return createRagdollParticleObject( type, new Vector2() );
      }

      public RagdollParticleObject createRagdollParticleObject( RagdollParticleType type, Vector2 pos ) {
         RagdollParticleObject o = new RagdollParticleObject( type, this, pos );
         this.objects_.addBefore( o );

         return o;
      }

      /// <summary>
      /// A 180-degree cone means no direction filter, which selects the branch without the angle
      /// test.
      /// </summary>
      public void applyForcePush( Vector2 pos, float radius, float force ) {
         applyForcePush( pos, radius, force, 0, 180 );
      }
      /// <summary>
      /// Pushes each particle strictly within radius of pos outward, with a linear falloff in
      /// squared distance: m = (1 - d/rSqrd)*force. With radius 10 and a particle 5 away, d = 25
      /// and m = 0.75*force. coneAngle is the largest allowed gap, in degrees, between coneDir and
      /// the particle's bearing from pos.
      /// </summary>
      public void applyForcePush( Vector2 pos, float radius, float force, float coneDir, float coneAngle ) {
         float rSqrd = radius*radius;

         if( coneAngle < 180 ) {
            // Brings coneDir into [0,360). The gap b below is taken the short way round, so
            // directions either side of the 0/360 seam are close.
            coneDir = (coneDir + 360)%360;

            for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
               for( RagdollParticle p = o.particles_.next_; p != null; p = p.next_ ) {
                  this.axis_ = p.pos_ - pos;

                  float d = axis_.x*axis_.x + axis_.y*axis_.y;

                  if( rSqrd <= d )
                     continue;

                  // Bearing from pos to the particle in degrees, mapped into [0,360).
                  float a = Mathf.Atan2( axis_.y, axis_.x );

                  a *= Mathf.Rad2Deg;
                  a = (a + 360)%360;

                  // b is the unsigned gap, at most 180. For example, a bearing of 10 against
                  // coneDir 350 gives 340, which becomes 360 - 340 = 20.
                  float b = a - coneDir;

                  if( b < 0 )
                     b = -b;
                  if( b > 180 )
                     b = 360 - b;

                  if( b >= coneAngle )
                     continue;

                  float m = (1 - d/rSqrd)*force;

                  // A particle exactly at pos keeps a zero axis, so it gets no push.
                  if( d != 0 ) {
                     float dist = Mathf.Sqrt( d );

                     axis_ /= dist;
                  }

                  // Rebuilds the full velocity and adds the push along the unit axis. It then
                  // splits the result back into speed_ and a unit dir_.
                  p.dir_ = p.dir_*p.speed_ + axis_*m;
                  float speed = p.dir_.magnitude;

                  // Speed gained above 250 is damped to a square root. For example, going from 100
                  // to 350 gives 250 + sqrt(350 - 250) = 260. Particles already faster keep their
                  // speed plus the root of the extra.
                  if( speed > p.speed_ && speed > SPD_ATTENUATION_LIMIT ) {
                     float topSpeed = Mathf.Max( p.speed_, SPD_ATTENUATION_LIMIT );
                     speed = topSpeed + Mathf.Sqrt( speed - topSpeed );
                  }

                  p.speed_ = speed;
                  p.dir_.Normalize();
               }
            }
         } else {
            for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
               for( RagdollParticle p = o.particles_.next_; p != null; p = p.next_ ) {
                  this.axis_ = p.pos_ - pos;

                  float d = axis_.sqrMagnitude;

                  if( rSqrd <= d )
                     continue;

                  float m = (1 - d/rSqrd)*force;

                  if( d != 0 ) {
                     float dist = Mathf.Sqrt( d );

                     axis_ /= dist;
                  }

                  p.dir_ = p.dir_*p.speed_ + axis_*m;
                  float speed = p.dir_.magnitude;

                  if( speed > p.speed_ && speed > SPD_ATTENUATION_LIMIT ) {
                     float topSpeed = Mathf.Max( p.speed_, SPD_ATTENUATION_LIMIT );
                     speed = topSpeed + Mathf.Sqrt( speed - topSpeed );
                  }

                  p.speed_ = speed;
                  p.dir_.Normalize();
               }
            }
         }
      }

      /// <summary>
      /// Pushes particles that the area contains outward from its position, using its radius for
      /// the same falloff. A contained particle lying beyond that radius would get a negative m,
      /// which pulls it toward the centre.
      /// </summary>
      public void applyForcePush( IArea shape, float force ) {
         float radius = shape.getRadius();
         float rSqrd = radius*radius;

         pos_ = shape.getPosition();

         for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
            for( RagdollParticle p = o.particles_.next_; p != null; p = p.next_ ) {
               if( !shape.containsPos( p.pos_ ) )
                  continue;

               axis_ = p.pos_ - pos_;

               float d = axis_.sqrMagnitude;

               // Normalize leaves a zero vector as zero, so a particle on the centre gets no push.
               axis_.Normalize();

               float m = (1 - d/rSqrd)*force;

               p.dir_ = p.dir_*p.speed_ + axis_*m;
               float speed = p.dir_.magnitude;

               if( speed > p.speed_ && speed > SPD_ATTENUATION_LIMIT ) {
                  float topSpeed = Mathf.Max( p.speed_, SPD_ATTENUATION_LIMIT );
                  speed = topSpeed + Mathf.Sqrt( speed - topSpeed );
               }

               p.speed_ = speed;
               p.dir_.Normalize();
            }
         }
      }

      /// <summary>
      /// Each object advances first. Its particles are then resolved against AABB obstacles, shape
      /// obstacles and magnets in that order, and last the totals are trimmed to the graphic
      /// level's limits.
      /// </summary>
      public void updateGraphics( float elapsedTime ) {
         //update particles
         for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
            o.updateGraphics( elapsedTime );

            for( RagdollParticle p = o.particles_.next_; p != null; p = p.next_ ) {
               collideWithObstacles( p );
               collideWithShapes( p );
               handleMagnets( p, elapsedTime );
            }
         }

         //check if we need to kill fading particles to avoid 
         //fillrate bottlenecking
         int i = getTotalParticles();
         // The excess over the hard limit is removed outright, first from particles already fading
         // out, then from objects with the least time left. For example, 1200 particles against a
         // hard limit of 1000 gives 200 to despawn, and i drops to 1000.
         int pToKill = i - graphicLvl_.hardLimit_;

         if( pToKill > 0 ) {
            i -= pToKill;
            pToKill = despawnFadingOutParticles( pToKill );

            while( pToKill > 0 ) {
               RagdollParticleObject o = getNextParticleObjectToFinish();

               pToKill = o.despawnParticles( pToKill );
            }
         }

         // if there are too many particles currently active on screen, kill the ones which will die
         // sooner first.
         int countFadingOut = getTotalParticlesFadingOut();
         // Only particles not yet fading count against the soft limit. The excess starts fading
         // out, taken from objects that still have solid particles.
         int countAlive = i - countFadingOut;

         pToKill = countAlive - graphicLvl_.softLimit_;

         while( pToKill > 0 ) {
            RagdollParticleObject o = getNextParticleObjectToFinishWithSolidParticles();

            pToKill = o.fadeParticlesOut( pToKill );
         }
      }

      private int despawnFadingOutParticles( int particlesToDespawn ) {
         // Repeatedly picks the object with fading particles and the least time left. Each call
         // returns how many are still owed, and the loop ends at zero or when no object has fading
         // particles. The remainder goes back to the caller.
         for( RagdollParticleObject o = getNextParticleObjectWithFadingOutParticles(); o != null && particlesToDespawn > 0; particlesToDespawn = o.despawnFadingOutParticles( particlesToDespawn ), o = getNextParticleObjectWithFadingOutParticles() ) { }

         return particlesToDespawn;
      }

      /// <summary>
      /// Returns the non-empty object with the smallest getDurationLeft, or null if every object is
      /// empty. On a tie, the earliest in list order is kept.
      /// </summary>
      private RagdollParticleObject getNextParticleObjectToFinish() {
         float minDeathTime = float.MaxValue;
         RagdollParticleObject toRet = null;

         for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
            if( o.particleCount_ <= 0 )
               continue;

            float deathTime = o.getDurationLeft();

            if( deathTime >= minDeathTime )
               continue;

            minDeathTime = deathTime;
            toRet = o;
         }

         return toRet;
      }

      /// <summary>
      /// Same search, limited to objects with at least one particle fading out.
      /// </summary>
      private RagdollParticleObject getNextParticleObjectWithFadingOutParticles() {
         float minDeathTime = float.MaxValue;
         RagdollParticleObject toRet = null;

         for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
            if( o.particlesFadingOut_ <= 0 )
               continue;

            float deathTime = o.getDurationLeft();

            if( deathTime >= minDeathTime )
               continue;

            minDeathTime = deathTime;
            toRet = o;
         }

         return toRet;
      }

      /// <summary>
      /// Same search, limited to objects with more particles than are fading out.
      /// </summary>
      private RagdollParticleObject getNextParticleObjectToFinishWithSolidParticles() {
         float minDeathTime = float.MaxValue;
         RagdollParticleObject toRet = null;

         for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
            if( o.particleCount_ <= o.particlesFadingOut_ )
               continue;

            float deathTime = o.getDurationLeft();

            if( deathTime >= minDeathTime )
               continue;

            minDeathTime = deathTime;
            toRet = o;
         }

         return toRet;
      }

      /// <summary>
      /// Pushes a particle out of each AABB that strictly contains it, along the axis with less
      /// depth to the nearest side. Example: box l=0, r=100, t=0, b=50 and a particle at (10, 20)
      /// give refX = 10 and refY = 20, so x wins. Because the particle is left of centre, a
      /// positive dir_.x is mirrored and force_.x gains -10.
      /// </summary>
      private void collideWithObstacles( RagdollParticle particle ) {
         for( RagdollObstacleAABB o = obstacles_.next_; o != obstacles_; o = o.next_ ) {
            // Points on an edge count as outside, so a particle resting on an edge is left alone.
            if( particle.pos_.x <= o.bounds_.l_ )
               continue;
            if( particle.pos_.x >= o.bounds_.r_ )
               continue;
            if( particle.pos_.y <= o.bounds_.t_ )
               continue;
            if( particle.pos_.y >= o.bounds_.b_ )
               continue;

            float refX;

            if( particle.pos_.x < o.bounds_.center_.x ) {
               refX = particle.pos_.x - o.bounds_.l_;
            } else {
               refX = o.bounds_.r_ - particle.pos_.x;
            }

            float refY;

            if( particle.pos_.y < o.bounds_.center_.y ) {
               refY = particle.pos_.y - o.bounds_.t_;
            } else {
               refY = o.bounds_.b_ - particle.pos_.y;
            }

            float dotV;

            if( refX < refY ) {
               axis_.x = 1;
               axis_.y = 0;
               // Subtracting twice the component mirrors it, but only when it heads toward the box
               // centre.
               dotV = particle.dir_.x*2;

               if( particle.pos_.x < o.bounds_.center_.x ) {
                  if( dotV > 0 ) {
                     particle.dir_.x  -= dotV;
                  }

                  axis_.x *= -refX;
               } else {
                  if( dotV < 0 ) {
                     particle.dir_.x -= dotV;
                  }

                  axis_.x *= refX;
               }

               // force_ sums the offset to the nearest side over every obstacle hit.
               particle.force_.x += axis_.x;
            } else {
               axis_.x = 0;
               axis_.y = 1;
               dotV = particle.dir_.y*2;

               if( particle.pos_.y < o.bounds_.center_.y ) {
                  if( dotV > 0 ) {
                     particle.dir_.y  -= dotV;
                  }

                  axis_.y *= -refY;
               } else {
                  if( dotV < 0 ) {
                     particle.dir_.y -= dotV;
                  }

                  axis_.y *= refY;
               }

               particle.force_.y += axis_.y;
            }
         }
      }

      /// <summary>
      /// Passes a point shape at the particle's position to the tree. The particle is kept in
      /// currParticle_ because the callback receives only the obstacle.
      /// </summary>
      private void collideWithShapes( RagdollParticle particle ) {
         currParticle_ = particle;
         currParticleShape_.reset( particle.pos_ );

         shapeObstacleTree_.onCollisions( currParticleShape_, onCollision );
      }

      private void onCollision( RagdollObstacleShape obstacle ) {
         // getOverlapWithShape returns the overlap and writes the axis used below into axis_
         // through the out parameter.
         float overlap = obstacle.getOverlapWithShape( currParticleShape_, out axis_ );

         overlap *= MathUtil.ONE_PLUS_EPSILON;

         float dist = Vector2Util.Dot( currParticle_.dir_, axis_ );

         dist *= 2;

         // The side is picked by projecting both positions onto the axis. The particle is pushed
         // away from the obstacle along it and loses any velocity toward it, mirrored as in
         // collideWithObstacles.
         if( Vector2Util.Dot( currParticle_.pos_, axis_ ) < Vector2Util.Dot( obstacle.pos_, axis_ ) ) {
            if( dist > 0 ) {
               currParticle_.dir_ -= dist * axis_;
            }

            axis_ *= -overlap;
         } else {
            if( dist < 0 ) {
               currParticle_.dir_ -= dist * axis_;
            }

            axis_ *= overlap;
         }

         currParticle_.force_ += axis_;
      }

      /// <summary>
      /// Pulls the particle toward each magnet whose radius strictly contains it, by
      /// force_*elapsedTime, with no distance falloff and no speed damping, and sets
      /// ignoreFriction_. A particle exactly on a magnet gets no pull.
      /// </summary>
      private void handleMagnets( RagdollParticle particle, float elapsedTime ) {
         for( RagdollMagnet m = this.magnets_.next_; m != magnets_; m = m.next_ ) {
            axis_ = m.pos_ - particle.pos_;
            float d = axis_.sqrMagnitude;

            if( d >= m.rSqrd_ )
               continue;

            if( d != 0 ) {
               d = Mathf.Sqrt( d );
               axis_ /= d;
            }

            particle.dir_ = particle.dir_*particle.speed_ + axis_*m.force_*elapsedTime;
            particle.speed_ = particle.dir_.magnitude;
            particle.dir_.Normalize();

            particle.ignoreFriction_ = true;
         }
      }

      /// <summary>
      /// Draws one triangle per particle. The vertex, uv and colour buffers only grow, while
      /// indices_ is resized to exactly three per particle so the triangle list matches the live
      /// count.
      /// </summary>
      public override void render( int offsetX, int offsetY ) {
         //update mesh with particles
         int particleCount = this.getTotalParticles();
         int vertexCount = particleCount*3;

         if( uvs_.Length < vertexCount ) {
            uvs_ = new Vector2[vertexCount];
            colors_ = new Color32[vertexCount];
            vertices_ = new Vector3[vertexCount];
         }

         if( indices_.Length != vertexCount ) {
            indices_ = new int[vertexCount];
         }

         int index = 0;
         for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
            // Each object fills its triangles starting at index and returns where the next object
            // begins.
            index = o.updateMeshAsTri( index, uvs_, colors_, vertices_, indices_ );
         }

         // Clear comes first so the new vertex array is never checked against the previous
         // triangle list.
         mesh_.Clear();
         mesh_.vertices = vertices_;
         mesh_.triangles = indices_;
         mesh_.uv = uvs_;
         mesh_.colors32 = colors_;

      }

      private int getTotalParticles() {
         int count = 0;
         for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
            count += o.particleCount_;
         }

         return count;
      }

      private int getTotalParticlesFadingOut() {
         int count = 0;
         for( RagdollParticleObject o = objects_.next_; o != objects_; o = o.next_ ) {
            count += o.particlesFadingOut_;
         }

         return count;
      }

      //clone
      public override object Clone() {
         // Cloning is refused, keeping Instance the only manager.
         throw new System.Exception( "Can't Clone RagdollMgr" );
      }
   }
}
