/*
 * Keeps collidable objects in a binary tree of bounding circles and answers overlap queries by
 * descending only into children whose circles overlap the query circle. Each leaf holds one
 * object's circle, and each branch holds a circle around both of its children. Adding or moving an
 * object only queues it as dirty. The public query methods first call updateBroadphase, which
 * detaches each dirty leaf, refreshes its circle from the shape and reinserts it next to the
 * nearest leaf. When the tree collides with itself, it also caches overlapping object pairs and
 * renews only those involving dirty objects. All walks share one stack, and each walk leaves it
 * empty on return.
 */
using System;
using System.Collections.Generic;
using Util;
using UnityEngine;

namespace Collision
{
    /// <summary>
    /// When collidesWithSelf_ is set, the tree also maintains the cached list of overlapping pairs
    /// among its own objects.
    /// </summary>
    public class CollisionTree<ObjectType> : Broadphase<ObjectType>
        where ObjectType : CollidableObject<ObjectType>
    {
        /// <summary>
        /// Null while no leaf is inserted. Otherwise it is either a single leaf or a branch, and
        /// every branch below it has two children.
        /// </summary>
        CollisionTreeNode<ObjectType> root_ = null;
        /// <summary>
        /// Overlapping pairs among this tree's own objects, recorded during insertion with the
        /// already-present object first. The order changes whenever entries are swap-removed.
        /// </summary>
        List<CollisionPair<ObjectType, ObjectType>> collisions_ = new List<CollisionPair<ObjectType, ObjectType>>();
        /// <summary>
        /// Objects waiting to be detached and reinserted by updateBroadphase. Because this is a
        /// set, marking an object twice queues it once.
        /// </summary>
        HashSet<ObjectType> dirtyObjects_ = new HashSet<ObjectType>();
        /// <summary>
        /// Reused traversal stack shared by the query walks, so it must be empty when a walk
        /// starts. Walks that exit early clear it themselves.
        /// </summary>
        Stack<CollisionTreeNode<ObjectType>> openNodes_ = new Stack<CollisionTreeNode<ObjectType>>();

        public CollisionTree(bool collidesWithSelf) : base(collidesWithSelf) { }

        /// <summary>
        /// The new object gets a parentless leaf and is queued as dirty, so it only joins the tree
        /// at the next updateBroadphase.
        /// </summary>
        protected override void onAdd(ObjectType obj)
        {
            dirtyObjects_.Add(obj);

            obj.dirty_ = true;

            obj.broadphaseNode_ = new CollisionTreeNode<ObjectType>(obj);
        }

        /// <summary>
        /// Unlinks the object's leaf by lifting its sibling into the parent's place, then drops
        /// cached pairs that name the object. Ancestor circles are not shrunk; they still enclose
        /// what remains, only more loosely.
        /// </summary>
        protected override void onRemove(ObjectType obj)
        {
            dirtyObjects_.Remove(obj);

            obj.dirty_ = false;

            // only object in the tree.
            if (obj.broadphaseNode_ == root_)
            {
                obj.broadphaseNode_ = null;
                root_ = null;

                return;
            }

            // already removed from the tree.
            if (obj.broadphaseNode_.parent_ == null)
            {
                obj.broadphaseNode_ = null;
                
                return;
            }

            CollisionTreeNode<ObjectType> sibling;

            var parent = obj.broadphaseNode_.parent_;
            var grandParent = parent.parent_;

            // The parent branch is discarded. Its other child takes the parent's slot under the
            // grandparent, or becomes the root when the parent was the root.
            if (parent.child1_ == obj.broadphaseNode_)
                sibling = parent.child2_;
            else
                sibling = parent.child1_;

            sibling.parent_ = grandParent;

            if (grandParent != null)
            {
                if (grandParent.child1_ == parent)
                    grandParent.child1_ = sibling;
                else
                    grandParent.child2_ = sibling;
            }
            else
                root_ = sibling;

            obj.broadphaseNode_ = null;

            if (collidesWithSelf_)
            {
                int lastIndex = collisions_.Count;
                
                // Swap-remove loop. A matching pair is overwritten by the last pair and the last
                // slot is removed; index is not advanced, so the moved pair is tested too.
                // Example, removing X from [A-X, B-C, X-D]: X-D replaces A-X and still matches,
                // then B-C replaces it and is kept, leaving [B-C].
                for (int index = 0; index < lastIndex; /**/)
                {
                    var currentPair = collisions_[index];

                    if (currentPair.f_ == obj || currentPair.s_ == obj)
                    {
                        --lastIndex;
                        
                        currentPair = collisions_[lastIndex];
                        collisions_[index] = currentPair;
                        
                        collisions_.RemoveAt(lastIndex);
                    }
                    else
                        ++index;
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns true at the first leaf whose shape collidesWith the
        /// query. Only children are circle-tested, so a root branch is always opened, and a lone
        /// root leaf goes straight to the exact test.
        /// </summary>
        public override bool hasCollision(CollisionShape query)
        {
            updateBroadphase();

            if (root_ == null) return false;

            openNodes_.Push(root_);

            while (openNodes_.Count > 0)
            {
                var node = openNodes_.Pop();

                if (node.isLeaf_)
                {
                    if (query.collidesWith(node.object_.shape_))
                    {
                        // Returning here leaves unvisited nodes on the shared stack, and the next
                        // walk would start from them.
                        openNodes_.Clear();
                        
                        return true;
                    }
                }
                else
                {
                    // Children are pruned by comparing the squared centre distance with the
                    // squared radius sum, which avoids a square root. Example: a query of r 1 at
                    // (0,0) and a child of r 2 at (2,2) give 8 < 9, so the child is pushed. Exact
                    // touching, where the values are equal, is pruned.
                    float totalR = query.r_ + node.child1_.r_;
                    totalR *= totalR;
                    float dx = query.pos_.x - node.child1_.pos_.x;
                    float dy = query.pos_.y - node.child1_.pos_.y;
                    float dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child1_);

                    totalR = query.r_ + node.child2_.r_;
                    totalR *= totalR;
                    dx = query.pos_.x - node.child2_.pos_.x;
                    dy = query.pos_.y - node.child2_.pos_.y;
                    dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child2_);
                }
            }

            return false;
        }

        /// <summary>
        /// Same pruned walk as hasCollision, but it visits every overlapping leaf and calls
        /// callback for each one in stack order.
        /// </summary>
        public override void onCollisions(CollisionShape query, Action<ObjectType> callback)
        {
            updateBroadphase();

            if (root_ == null) return;

            openNodes_.Push(root_);

            while (openNodes_.Count > 0)
            {
                var node = openNodes_.Pop();

                if (node.isLeaf_)
                {
                    if (query.collidesWith(node.object_.shape_))
                        callback(node.object_);
                }
                else
                {
                    float totalR = query.r_ + node.child1_.r_;
                    totalR *= totalR;
                    float dx = query.pos_.x - node.child1_.pos_.x;
                    float dy = query.pos_.y - node.child1_.pos_.y;
                    float dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child1_);

                    totalR = query.r_ + node.child2_.r_;
                    totalR *= totalR;
                    dx = query.pos_.x - node.child2_.pos_.x;
                    dy = query.pos_.y - node.child2_.pos_.y;
                    dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child2_);
                }
            }
        }

        /// <summary>
        /// Reads the pair cache built in updateBroadphase instead of walking the tree. Nothing is
        /// called when the tree is not self-colliding.
        /// </summary>
        public override void onCollisionsSelf(Action<ObjectType, ObjectType> callback)
        {
            if (collidesWithSelf_ == false) return;

            updateBroadphase();

            // The pairs are copied first, so pairs added during the callbacks are not visited in
            // this pass, and pairs of an object a callback removed are skipped.
            var pairs = collisions_.ToArray();
            
            for (int i = 0; i < pairs.Length; ++i)
            {
                var pair = pairs[i];

                if (pair.f_.broadphase_ == this && pair.s_.broadphase_ == this)
                    callback(pair.f_, pair.s_);
            }
        }

        /// <summary>
        /// Reports this tree's objects that overlap rhsObj's shape, with this tree's object passed
        /// first. It does not call updateBroadphase, so it sees the tree as it stands.
        /// updateBroadphase relies on this to query a partly rebuilt tree.
        /// </summary>
        internal override void onCollisionsWithObjectInternal<OtherType>(OtherType rhsObj, Action<ObjectType, OtherType> callback)
        {
            if (root_ == null) return;

            openNodes_.Push(root_);

            while (openNodes_.Count > 0)
            {
                var node = openNodes_.Pop();

                if (node.isLeaf_)
                {
                    if (rhsObj.shape_.collidesWith(node.object_.shape_))
                        callback(node.object_, rhsObj);
                }
                else
                {
                    float totalR = rhsObj.shape_.r_ + node.child1_.r_;
                    totalR *= totalR;
                    float dx = rhsObj.shape_.pos_.x - node.child1_.pos_.x;
                    float dy = rhsObj.shape_.pos_.y - node.child1_.pos_.y;
                    float dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child1_);

                    totalR = rhsObj.shape_.r_ + node.child2_.r_;
                    totalR *= totalR;
                    dx = rhsObj.shape_.pos_.x - node.child2_.pos_.x;
                    dy = rhsObj.shape_.pos_.y - node.child2_.pos_.y;
                    dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child2_);
                }
            }
        }

        /// <summary>
        /// Mirror of onCollisionsWithObjectInternal that passes the arguments to callback in the
        /// other order.
        /// </summary>
        internal override void onCollisionsWithObjectInternalReversed<OtherType>(OtherType lhsObj, Action<OtherType, ObjectType> callback)
        {
            if (root_ == null) return;

            openNodes_.Push(root_);

            while (openNodes_.Count > 0)
            {
                var node = openNodes_.Pop();

                if (node.isLeaf_)
                {
                    if (lhsObj.shape_.collidesWith(node.object_.shape_))
                        callback(lhsObj, node.object_);
                }
                else
                {
                    float totalR = lhsObj.shape_.r_ + node.child1_.r_;
                    totalR *= totalR;
                    float dx = lhsObj.shape_.pos_.x - node.child1_.pos_.x;
                    float dy = lhsObj.shape_.pos_.y - node.child1_.pos_.y;
                    float dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child1_);

                    totalR = lhsObj.shape_.r_ + node.child2_.r_;
                    totalR *= totalR;
                    dx = lhsObj.shape_.pos_.x - node.child2_.pos_.x;
                    dy = lhsObj.shape_.pos_.y - node.child2_.pos_.y;
                    dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child2_);
                }
            }
        }

        #region Collision (Conditional)
        /// <summary>
        /// Pruned walk that stops as soon as callback returns false for an overlapping leaf.
        /// </summary>
        public override void onCondCollisions(CollisionShape query, Func<ObjectType, bool> callback)
        {
            updateBroadphase();

            if (root_ == null) return;

            openNodes_.Push(root_);

            while (openNodes_.Count > 0)
            {
                var node = openNodes_.Pop();

                if (node.isLeaf_)
                {
                    if (query.collidesWith(node.object_.shape_))
                        if (callback(node.object_) == false)
                               break;
                }
                else
                {
                    float totalR = query.r_ + node.child1_.r_;
                    totalR *= totalR;
                    float dx = query.pos_.x - node.child1_.pos_.x;
                    float dy = query.pos_.y - node.child1_.pos_.y;
                    float dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child1_);

                    totalR = query.r_ + node.child2_.r_;
                    totalR *= totalR;
                    dx = query.pos_.x - node.child2_.pos_.x;
                    dy = query.pos_.y - node.child2_.pos_.y;
                    dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child2_);
                }
            }

            // Needed after the break above, which leaves pending nodes on the shared stack. A walk
            // that ran out of nodes has nothing to clear.
            openNodes_.Clear();
        }

        /// <summary>
        /// Works like onCollisionsSelf, copying the cache and skipping pairs whose objects left
        /// this tree, but stops at the first pair for which callback returns false.
        /// </summary>
        public override void onCondCollisionsSelf(Func<ObjectType, ObjectType, bool> callback)
        {
            if (collidesWithSelf_ == false) return;

            updateBroadphase();

            var pairs = collisions_.ToArray();

            for (int i = 0; i < pairs.Length; ++i)
            {
                var pair = pairs[i];

                if (pair.f_.broadphase_ == this && pair.s_.broadphase_ == this && callback(pair.f_, pair.s_) == false)
                    break;
            }
        }

        /// <summary>
        /// Returns false only when callback asked to stop. An empty tree or a finished walk returns
        /// true, so a caller looping over several objects can propagate the stop.
        /// </summary>
        internal override bool onCondCollisionsWithObjectInternal<OtherType>(OtherType rhsObj, Func<ObjectType, OtherType, bool> callback)
        {
            if (root_ == null) return true;

            openNodes_.Push(root_);

            while (openNodes_.Count > 0)
            {
                var node = openNodes_.Pop();

                if (node.isLeaf_)
                {
                    if (rhsObj.shape_.collidesWith(node.object_.shape_))
                        if (callback(node.object_, rhsObj) == false)
                        {
                            openNodes_.Clear();

                            return false;
                        }
                }
                else
                {
                    float totalR = rhsObj.shape_.r_ + node.child1_.r_;
                    totalR *= totalR;
                    float dx = rhsObj.shape_.pos_.x - node.child1_.pos_.x;
                    float dy = rhsObj.shape_.pos_.y - node.child1_.pos_.y;
                    float dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child1_);

                    totalR = rhsObj.shape_.r_ + node.child2_.r_;
                    totalR *= totalR;
                    dx = rhsObj.shape_.pos_.x - node.child2_.pos_.x;
                    dy = rhsObj.shape_.pos_.y - node.child2_.pos_.y;
                    dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child2_);
                }
            }

            return true;
        }

        /// <summary>
        /// Reversed-argument form of onCondCollisionsWithObjectInternal, with the same return rule.
        /// </summary>
        internal override bool onCondCollisionsWithObjectInternalReversed<OtherType>(OtherType lhsObj, Func<OtherType, ObjectType, bool> callback)
        {
            if (root_ == null) return true;

            openNodes_.Push(root_);

            while (openNodes_.Count > 0)
            {
                var node = openNodes_.Pop();

                if (node.isLeaf_)
                {
                    if (lhsObj.shape_.collidesWith(node.object_.shape_))
                        if (callback(lhsObj, node.object_) == false)
                        {
                            openNodes_.Clear();

                            return false;
                        }
                }
                else
                {
                    float totalR = lhsObj.shape_.r_ + node.child1_.r_;
                    totalR *= totalR;
                    float dx = lhsObj.shape_.pos_.x - node.child1_.pos_.x;
                    float dy = lhsObj.shape_.pos_.y - node.child1_.pos_.y;
                    float dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child1_);

                    totalR = lhsObj.shape_.r_ + node.child2_.r_;
                    totalR *= totalR;
                    dx = lhsObj.shape_.pos_.x - node.child2_.pos_.x;
                    dy = lhsObj.shape_.pos_.y - node.child2_.pos_.y;
                    dist = dx * dx + dy * dy;

                    if (dist < totalR)
                        openNodes_.Push(node.child2_);
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Rebuilds only the dirty part of the tree in three steps. It drops stale pairs, detaches
        /// every dirty leaf with fresh bounds, then reinserts each leaf, collecting its pairs first
        /// when self-colliding.
        /// </summary>
        internal override void updateBroadphase()
        {
            if (dirtyObjects_.Count == 0) return;

            // backup list to avoid changes to dirty objects during refitting
            var tempList = new List<ObjectType>(dirtyObjects_);

            // Stale pairs must be removed before cleanObject runs. cleanObject resets dirty_, so
            // afterwards the flags would no longer identify them.
            if (collidesWithSelf_)
            {
                int i = 0;
                int count = collisions_.Count;
                
                while (i < count)
                {
                    var pair = collisions_[i];

                    if (pair.f_.dirty_ || pair.s_.dirty_)
                    {
                        ListUtil.RemoveAtWithLastSwap(collisions_, i);
                        --count;
                    }
                    else
                        ++i;
                }
            }

            int numObj = tempList.Count;

            for (int i = 0; i < numObj; ++i)
            {
                var obj = tempList[i];

                cleanObject(obj);
            }

            // With an empty tree, the first dirty leaf becomes the root as it is, and the
            // insertion loops start from the second one.
            int index = 0;
            if (root_ == null)
            {
                var obj = tempList[0];
                index = 1;
                root_ = obj.broadphaseNode_;
            }

            if (collidesWithSelf_)
            {
                for (int i = index; i < numObj; ++i)
                {
                    var obj = tempList[i];

                    // Pairs are found before the leaf is inserted, so an object never pairs with
                    // itself. Each pair between two dirty objects is found once, by whichever of
                    // the two is inserted later.
                    onCollisionsWithObjectInternal(obj, addCollisions);

                    // Descends toward the child whose centre is nearer the object's centre, with
                    // ties going to child2, until it reaches a leaf. The object then becomes that
                    // leaf's sibling.
                    var node = root_;

                    while (node.isLeaf_ == false)
                    {
                        float dx = node.child1_.pos_.x - obj.shape_.pos_.x;
                        float dy = node.child1_.pos_.y - obj.shape_.pos_.y;
                        float dist1 = dx * dx + dy * dy;

                        dx = node.child2_.pos_.x - obj.shape_.pos_.x;
                        dy = node.child2_.pos_.y - obj.shape_.pos_.y;
                        float dist2 = dx * dx + dy * dy;

                        if (dist1 < dist2)
                            node = node.child1_;
                        else
                            node = node.child2_;
                    }

                    createBranch(node, obj.broadphaseNode_);
                }
            }
            else
            {
                // Same nearest-centre insertion, without the pair search.
                for (int i = index; i < numObj; ++i)
                {
                    var obj = tempList[i];

                    var node = root_;

                    while (node.isLeaf_ == false)
                    {
                        float dx = node.child1_.pos_.x - obj.shape_.pos_.x;
                        float dy = node.child1_.pos_.y - obj.shape_.pos_.y;
                        float dist1 = dx * dx + dy * dy;

                        dx = node.child2_.pos_.x - obj.shape_.pos_.x;
                        dy = node.child2_.pos_.y - obj.shape_.pos_.y;
                        float dist2 = dx * dx + dy * dy;

                        if (dist1 < dist2)
                            node = node.child1_;
                        else
                            node = node.child2_;
                    }

                    createBranch(node, obj.broadphaseNode_);
                }
            }

            // Emptying the set lets the next query skip the rebuild through the early return at
            // the top.
            dirtyObjects_.Clear();
        }

        /// <summary>
        /// Only queues the object. The pair purge in updateBroadphase reads the object's dirty_
        /// flag, not this set.
        /// </summary>
        internal override void dirty(CollidableObject<ObjectType> obj)
        {
            dirtyObjects_.Add((ObjectType)obj);
        }

        /// <summary>
        /// Splices a new branch into existingNode's place, with existingNode as child1 and newNode
        /// as child2, then walks upward refitting ancestors. An ancestor is recomputed only when it
        /// no longer strictly contains the child just changed. The walk stops at the first ancestor
        /// that still does, because nothing above it needs to change.
        /// </summary>
        void createBranch(CollisionTreeNode<ObjectType> existingNode, CollisionTreeNode<ObjectType> newNode)
        {
            var parent = new CollisionTreeNode<ObjectType>();

            parent.parent_ = existingNode.parent_;

            parent.child1_ = existingNode;
            parent.child2_ = newNode;

            parent.child1_.parent_ = parent;
            parent.child2_.parent_ = parent;

            parent.updateBounds();

            // set node as root if none exists.
            if (parent.parent_ == null)
            {
                root_ = parent;

                return;
            }

            // otherwise, assign node to temporary new parent.
            // (child1 always points to existingNode)
            if (parent.parent_.child1_ == existingNode)
                parent.parent_.child1_ = parent;
            else
                parent.parent_.child2_ = parent;

            var grandParent = parent.parent_;
            var child = parent;

            while (grandParent != null)
            {
                // A negative difference means the child's radius exceeds the ancestor's, so
                // containment is impossible and the ancestor is refit without the distance test.
                float combinedR = grandParent.r_ - child.r_;

                if (combinedR < 0.0f)
                {
                    grandParent.updateBounds();
                    child = grandParent;
                    grandParent = grandParent.parent_;

                    continue;
                }

                float dx = grandParent.pos_.x - child.pos_.x;
                float dy = grandParent.pos_.y - child.pos_.y;
                float dist = dx * dx + dy * dy;

                // Example: an ancestor of r 6 at (2,1) and a child of r 3 at (0,2) give a
                // difference of 3 and a squared distance of 5 < 9, so the walk stops here.
                if (dist < combinedR * combinedR)
                    break;

                grandParent.updateBounds();

                child = grandParent;
                grandParent = grandParent.parent_;

                continue;
            }
        }

        /// <summary>
        /// Clears the dirty flag, copies the shape's current circle into the leaf, and unlinks the
        /// leaf the same way onRemove does. The object keeps its leaf node, now parentless, so
        /// createBranch can reattach it.
        /// </summary>
        void cleanObject(ObjectType obj)
        {
            obj.dirty_ = false;
            obj.broadphaseNode_.pos_.x = obj.shape_.pos_.x;
            obj.broadphaseNode_.pos_.y = obj.shape_.pos_.y;
            obj.broadphaseNode_.r_ = obj.shape_.r_;

            // only object in the tree.
            if (obj.broadphaseNode_ == root_)
            {
                root_ = null;

                return;
            }

            // already removed from the tree (shouldn't be dirty).
            if (obj.broadphaseNode_.parent_ == null)
                return;

            CollisionTreeNode<ObjectType> sibling;

            var parent = obj.broadphaseNode_.parent_;
            var grandParent = parent.parent_;

            if (parent.child1_ == obj.broadphaseNode_)
                sibling = parent.child2_;
            else
                sibling = parent.child1_;

            sibling.parent_ = grandParent;

            if (grandParent != null)
            {
                if (grandParent.child1_ == parent)
                    grandParent.child1_ = sibling;
                else
                    grandParent.child2_ = sibling;
            }
            else
                root_ = sibling;

            // A parentless leaf that is not the root is what onRemove and this method treat as
            // already out of the tree.
            obj.broadphaseNode_.parent_ = null;
        }

        /// <summary>
        /// Used as the callback during updateBroadphase. The pair stores the object already in the
        /// tree first and the object being inserted second.
        /// </summary>
        void addCollisions(ObjectType lhs, ObjectType rhs)
        {
            var pair = new CollisionPair<ObjectType, ObjectType>(lhs, rhs);

            collisions_.Add(pair);
        }

		/// <summary>
		/// Walks every node with its own local stack, so running it does not disturb openNodes_.
		/// </summary>
		public void  checkTreeValidity()
		{
            var openNodes = new Stack<CollisionTreeNode<ObjectType>>();

            if (root_ == null) return;

            openNodes.Push(root_);

            while (openNodes.Count > 0)
            {
                var node = openNodes.Pop();

                if (node.isLeaf_)
                {
                    if (!(node.parent_ != null || node == root_))
                    {
                    }

                    if (!(node.pos_ == node.object_.shape_.pos_ &&
                             node.r_ == node.object_.shape_.r_))
                    {
                    }

                    if (!(node.child1_ == null && node.child2_ == null))
                    {
                    }
                }
                else
                {
                    openNodes.Push(node.child1_);
                    openNodes.Push(node.child2_);

                    if (!(node.parent_ != null || node == root_))
                    {
                    }

                    if (!(node.contains(node.child1_) && node.contains(node.child2_)))
                    {
                    }
                }
            }
		}
    }

    /// <summary>
    /// A node is either a leaf holding one object and that object's circle, or a branch with two
    /// children and a circle enclosing both. parent_ is null for the root and for a detached leaf.
    /// </summary>
    internal class CollisionTreeNode<ObjectType> where ObjectType : CollidableObject<ObjectType>
    {
        internal Vector2 pos_ = new Vector2();
        internal float r_;
        internal CollisionTreeNode<ObjectType> parent_;
        internal CollisionTreeNode<ObjectType> child1_;
        internal CollisionTreeNode<ObjectType> child2_;

        internal bool isLeaf_;
        internal ObjectType object_;

        /// <summary>
        /// Branch constructor. Children and bounds stay unset until createBranch fills them.
        /// </summary>
        internal CollisionTreeNode()
        {
            isLeaf_ = false;
        }

        internal CollisionTreeNode(ObjectType obj)
        {
            object_ = obj;
            isLeaf_ = true;
        }

        /// <summary>
        /// True when o's circle lies strictly inside this one, meaning the squared centre distance
        /// is below the squared radius difference. Example: with r 6 and o.r 3, a squared distance
        /// of 5 is below 9, so o is contained.
        /// </summary>
        internal bool contains(CollisionTreeNode<ObjectType> o)
        {
            float combinedR = r_ - o.r_;

            if (combinedR < 0.0f) return false;

            float dx = pos_.x - o.pos_.x;
            float dy = pos_.y - o.pos_.y;
            float dist = dx * dx + dy * dy;

            return (dist < combinedR * combinedR);
        }

        /// <summary>
        /// The centre is the midpoint of the children's centres. The radius is the sum of the
        /// absolute half-offsets in x and y plus the larger child radius; that sum is at least half
        /// the centre distance plus the radius, so both children fit. Example: children at (4,0) r
        /// 1 and (0,2) r 3 give centre (2,1) and radius 2 + 1 + 3 = 6.
        /// </summary>
        internal void updateBounds()
        {
            // x
            r_ = (child1_.pos_.x - child2_.pos_.x) * 0.5f;
            // r_ still holds the signed half-offset here, so adding it to child2's x gives the
            // midpoint before the sign is dropped.
            pos_.x = child2_.pos_.x + r_;

            if (r_ < 0.0f)
                r_ = -r_;

            // y
            float dy = (child1_.pos_.y - child2_.pos_.y) * 0.5f;
            pos_.y = child2_.pos_.y + dy;

            if (dy < 0.0f)
                r_ -= dy;
            else
                r_ += dy;

            // The children's bounds must already be current, because they are read here rather
            // than recomputed; createBranch's bottom-up order provides this.
            if (child1_.r_ > child2_.r_)
                r_ += child1_.r_;
            else
                r_ += child2_.r_;
        }

        /// <summary>
        /// Copies the shape's circle into this leaf. Vector2 is a struct, so later moves of the
        /// shape do not change the node until it is refreshed.
        /// </summary>
        internal void updateLeafBounds()
        {
            pos_ = object_.shape_.pos_;
            r_ = object_.shape_.r_;
        }
    }
}
