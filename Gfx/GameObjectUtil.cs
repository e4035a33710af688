using UnityEngine;

namespace Gfx {
    public static class GameObjectUtil {
        /// <summary>
        /// Clones the object and its children. The clone shares the original's materials but gets
        /// its own copy of each mesh, since a graphic writes its alpha into its meshes and destroys
        /// them when freed.
        /// </summary>
        public static GameObject CloneGameObjWithSharedMaterials(GameObject original) {
            GameObject clone = Object.Instantiate(original);
            foreach (MeshFilter filter in clone.GetComponentsInChildren<MeshFilter>(true)) {
                if (filter.sharedMesh != null) {
                    filter.sharedMesh = Object.Instantiate(filter.sharedMesh);
                }
            }
            return clone;
        }
    }
}
