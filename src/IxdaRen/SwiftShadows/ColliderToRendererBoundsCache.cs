/*
 * Caches a Renderer's world bounds for each Collider. The first lookup for a collider reads the
 * bounds of a Renderer on the same GameObject and stores them. Later lookups return the stored
 * copy until Clear empties the map.
 */
using System.Collections.Generic;
using IxdaRen.SwiftShadows.Internal;
using UnityEngine;

namespace IxdaRen.SwiftShadows {
    public class ColliderToRendererBoundsCache {
        private readonly ExposedDictionary<Collider, Bounds> _map
            = new ExposedDictionary<Collider, Bounds>(new ColliderEqualityComparer());

        public bool GetRendererBoundsFromCollider(Collider collider, out Bounds bounds) {
            // A cached entry is returned as stored, so bounds of a renderer that has moved since
            // its first lookup stay as they were until Clear.
            if (!_map.TryGetValue(collider, out bounds)) {
                Renderer renderer = collider.GetComponent<Renderer>();
                if (renderer == null) {
                    // Nothing is cached when the GameObject has no Renderer, so each later call
                    // for that collider repeats GetComponent.
                    return false;
                }

                bounds = renderer.bounds;
                _map.Add(collider, bounds);
            }

            return true;
        }

        public void Clear() {
            _map.Clear();
        }

        private sealed class ColliderEqualityComparer : IEqualityComparer<Collider> {
            public bool Equals(Collider x, Collider y) {
                return true;
            }

            public int GetHashCode(Collider obj) {
                return obj.GetInstanceID();
            }
        }
    }
}
