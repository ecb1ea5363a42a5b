/*
 * Shows a meter background and moves its indicator. setBackground picks a sprite, derives a layout
 * type from the index, shows the matching child and adjusts aspect ratios. update then rotates or
 * scales an inner element of each child by a factor. getSprites returns the group of six sprites
 * that holds the current index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Meter: MonoBehaviour
{
    public Sprite[] backgrounds;
    
    private int meterType;
    private int sensorType;
    private readonly float[] aspects = new float[]{1f, 1.71f, 0.43f};
    
    public int Idx { get; private set; }
    
    // set background
    // @param i: background index
    public void setBackground(int i)
    {
        GetComponent<Image>().sprite = backgrounds[Idx = i];
        
        // Indexes pair up inside groups of six: i = 9 gives 9 % 6 = 3, then 3 / 2 = 1, so layout
        // type 1.
        int t = (i % 6) / 2;
        
        // change aspect ratio
        GetComponent<AspectRatioFitter>().aspectRatio = aspects[t];
        
        // select corresponding child
        foreach(Transform child in transform)
        {
            child.gameObject.SetActive(child.GetSiblingIndex() == t);
        }
        
        // Shifts the second fitter found upward (inactive ones included) by the change in aspect.
        // This reads meterType before the next line overwrites it.
        GetComponentsInParent<AspectRatioFitter>(true)[1].aspectRatio += aspects[t] - aspects[meterType];
        
        meterType = t;
        sensorType = i / 6;
    }
    
    public Sprite[] getSprites()
    {
        var sprites = new Sprite[6];
        // Idx = 9 copies entries 6 to 11.
        System.Array.Copy(backgrounds, (Idx / 6) * 6, sprites, 0, 6);
        return sprites;
    }
    
    public void update(float factor)
    {
        int c = 0;
        foreach (Transform child in transform)
        {
            // Every child is updated by sibling order, not only the active one.
            switch(c++)
            {
                case 0: // radial
                    // Index 1 skips the child's own RectTransform. Z is 45 at factor 0 and -225 at
                    // factor 1.
                    child.GetComponentsInChildren<RectTransform>()[1].eulerAngles = Vector3.back * (factor * 270f - 45f);
                    break;
                case 1: // y axis
                    child.GetComponentsInChildren<RectTransform>()[1].eulerAngles = Vector3.back * (factor * 180f);
                    break;
                case 2: // bar
                    child.GetComponentsInChildren<RectTransform>()[1].localScale = Vector3.right + Vector3.up*factor;
                    break;
            }
        }
    }
}
