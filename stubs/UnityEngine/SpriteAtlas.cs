/*
 * Stand-in for Unity's SpriteAtlas (a plain stand-in, not the real engine): an asset read from
 * Assets/Resources JSON that lists the names of the sprites it packs, e.g. {"m_sprites": ["flag_01"]}.
 */
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        [SerializeField] private List<string> m_sprites = new List<string>();

        /// <summary>A blank sprite of that name when the atlas lists it, otherwise null.</summary>
        public Sprite GetSprite(string name) => m_sprites.Contains(name) ? new Sprite { name = name } : null;
    }
}
