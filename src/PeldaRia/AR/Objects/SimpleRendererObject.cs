/*
 * Hides or fades a plain scene object's renderers according to VisibilityLevel. Start collects the
 * object's own renderer and its child renderers once, and Update then switches them on for any
 * level above 0 and, except for Box and Sphere objects, sets the material alpha to the level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PeldaRia.AR.Objects
{
    public class SimpleRendererObject : ARObject
    {
        private Renderer[] renderers;
        
        /// <summary>
        /// Runs once, so renderers added later are not picked up.
        /// </summary>
        private void Start()
        {
            var r = new List<Renderer>();
            var mainRenderer = GetComponent<Renderer>();
                
            if(mainRenderer != null)
                r.Add(mainRenderer);

            var children = GetComponentsInChildren<Renderer>();
            
            foreach (var child in children)
            {
                if(child != null)
                    r.Add(child);
            }

            renderers = r.ToArray();
        }

        protected override void Update()
        {
            base.Update();
            
            foreach (var renderer in renderers)
            {
                // Level 0 hides every collected renderer, whatever the object type.
                if (VisibilityLevel == 0)
                {
                    renderer.enabled = false;
                }
                else
                {    
                    // Box and Sphere objects are only switched on and off; their colour alpha is
                    // left as it is.
                    if (ObjectType != ARObjectType.Box && ObjectType != ARObjectType.Sphere)
                    {
                        var color = renderer.material.color;
                        color.a = VisibilityLevel;
                        renderer.material.color = color;
                    }

                    renderer.enabled = true;
                }
            }
        }
    }
}
