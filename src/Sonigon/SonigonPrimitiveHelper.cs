/*
 * Creates Unity primitive GameObjects, with or without a collider. The collider-free path reuses
 * one mesh per PrimitiveType from a static dictionary. The first request for a type builds a
 * temporary primitive, keeps its shared mesh and destroys the temporary object; later requests
 * read the cached mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sonigon
{
    // Primitives are not free to create, so cache a local variable instead and instantiate.
    public static class SonigonPrimitiveHelper
    {
        /// <summary>
        /// Shared by all callers, filled lazily, and entries are never removed.
        /// </summary>
        private static Dictionary<PrimitiveType, Mesh> primitiveMeshes = new Dictionary<PrimitiveType, Mesh>();

        // Highly inefficient, do this on start or while loading and store it.
        public static GameObject CreatePrimitive(PrimitiveType type, bool withCollider)
        {
            // With a collider the built-in call is used directly and the cache is not touched.
            if (withCollider)
            {
                return GameObject.CreatePrimitive(type);
            }
            else
            {
                // Named after the enum value, for example "Cube".
                GameObject primitiveGO = new GameObject(type.ToString());
                primitiveGO.AddComponent<MeshFilter>().sharedMesh = GetPrimitiveMesh(type);
                primitiveGO.AddComponent<MeshRenderer>();

                return primitiveGO;
            }
        }

        public static Mesh GetPrimitiveMesh(PrimitiveType type)
        {
            if (!primitiveMeshes.ContainsKey(type))
            {
                CreatePrimitiveMesh(type);
            }

            return primitiveMeshes[type];
        }


        private static Mesh CreatePrimitiveMesh(PrimitiveType type)
        {
            GameObject primitiveGO = GameObject.CreatePrimitive(type);
            Mesh newPrimMesh = primitiveGO.GetComponent<MeshFilter>().sharedMesh;
            // Destroy removes only the temporary GameObject; the built-in mesh that sharedMesh
            // refers to stays in use by the cache.
            Object.Destroy(primitiveGO);
            primitiveMeshes[type] = newPrimMesh;

            return newPrimMesh;
        }
    }
}
