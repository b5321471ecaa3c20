/*
 * Sends one language index to every TextureChanger in array so all language-dependent visuals
 * switch together; every element must be non-null, and the arrays in each one must contain that
 * index.
 */
using UnityEngine;

public class TextureTranslator : MonoBehaviour
{
    /*
     * NOTE!!!
     * this script references TextureChanger components, its sole function 
     * is to trigger the texture change on all of them for the given language
     */
    public TextureChanger[] array;  //an array of all the objects we need to transalte
    
    public void TranslateTextures(int lang)     //funciton that will trigger the translaiton
    {
        foreach (TextureChanger item in array)  //we go throug every items in array
        {   
            item.ChangeTexture(lang);           //trigger functions
        }
    }
}
