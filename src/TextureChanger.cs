/*
 * Swaps language-dependent visuals on one object when given a language index. It replaces either
 * the main texture of a material or the renderer's whole material, then a sprite, then which of
 * several objects is visible. The same index selects the entry in every array, so all arrays must
 * be ordered by language in the same way and be long enough for every index used. ChangeTexture is
 * the only entry point and is driven from outside, for example by TextureTranslator.
 */
using UnityEngine;
using System;
public class TextureChanger : MonoBehaviour
{
    /// <summary>
    /// Groups a material with per-language texture arrays; of these arrays, ChangeTexture reads
    /// only mainTextures.
    /// </summary>
    [Serializable]
    public struct TexStruct
    {
        public Material m;      //main material to have its texture(s) replaced
        public Texture[] mainTextures; //array of textures that are language depended
        public Texture[] metallic;      
        public Texture[] normals;      
        public Texture[] heights;      
        public Texture[] occlusion;    
        public Texture[] detail;       
        public Texture[] secColors;    
        public Texture[] secNormals;  
    }
    public TexStruct tex;
    [SerializeField]private bool ReplaceMaterial = false;   //if we are to replace the material instead of the textures inside it

    [SerializeField]
    private Material[] materials;   //array of materials (can work together with Textures)

    [SerializeField]
    private SpriteRenderer spriteToChange;  //where to replace a german/splash/english image for instance

    [SerializeField]
    private Sprite[] sprites;       //array of sprites (can work together with other two variables)

    [SerializeField]
    private GameObject[] objects;   //array of gameObjects such as text, that we need to show/hide

    public void ChangeTexture(int lang)     //which language is activated
    { 

        // When ReplaceMaterial is true, only the material is replaced; the sprite and object steps
        // below run either way.
        if (!ReplaceMaterial || materials.Length!=0)               //first we check if we need to replace the whole material 
        {
            // Unless ReplaceMaterial is set, texture replacement takes precedence: if mainTextures has
            // any entries, materials is never used, even when the entry for lang is null.
            if(!ReplaceMaterial && tex.mainTextures.Length != 0)//we check if we need to replace main textures
            {
                // Assigning to tex.m changes that material for every renderer that uses it, not
                // just this object.
                if(tex.mainTextures[lang]) tex.m.mainTexture = tex.mainTextures[lang];//if there is such language then go ahead and replace it
            }
            else if(materials.Length!=0)    //main textures did not get updated, are we?
            {
                // Needs a Renderer on the same GameObject, and materials must hold an entry at
                // lang.
                GetComponent<Renderer>().material = materials[lang];   
            }
        }
        if(spriteToChange!=null)
        {
            spriteToChange.sprite=sprites[lang];
        }
        if (objects.Length!=0)
        {
            foreach (GameObject item in objects)                    
            {
                if (item != null) item.SetActive(false);                        //turn off everything
            }
            // Hiding everything first and then showing one object leaves only the entry at lang
            // visible; e.g. with three objects and lang 1, objects 0 and 2 end up hidden.
            if (objects[lang] != null) objects[lang].SetActive(true);           //then turn on what we need
        }
    }
}
