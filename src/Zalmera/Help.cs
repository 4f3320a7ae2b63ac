using UnityEngine;

namespace Zalmera
{
    // Small shared helpers: FillComponent looks a component up unless the field already holds one.
    public static class Help
    {
        public static void FillComponent<T>(GameObject go, ref T field) where T : Component
        {
            if (!field)
                field = go.GetComponent<T>();
        }
    }
}
