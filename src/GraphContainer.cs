/*
 * Hosts one or more LineGraph children under its graphs layer and turns gesture callbacks into
 * graph actions. A long press is accepted for splitting only when more than one graph is stacked
 * here. onGraphSplit then moves each graph after the first into a freshly instantiated container,
 * which adopts it through initGraph. initGraph either builds a new graph from prefab or adopts an
 * existing one, and labels the container by its sibling index. exportImage renders the main camera
 * off-screen, crops the container's vertical strip and writes it as a PNG.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.IO;

public class GraphContainer : UIBehaviour
{
    //// fields declaration ////
    public Transform bgs;       // background layer
    public Transform overlay;   // overlay layer
    public Transform graphs;    // graph layer
    public Transform xAxis;     // x axis ruler
    public GameObject prefab;   // ruler prefab
    private float lastTapTime;
    //// end fields declaration ////
    
    private static readonly string[] names = new string[]{"Ambient temperature","Temperature","Noise level","Light intensity","Temperature"};
    
    #region gesture handler
    public void onTap()
    {
        // A tap arriving less than 0.5 s after the previous one is swallowed. The timestamp is
        // refreshed either way, so a rapid series keeps being suppressed.
        bool recentTap = Time.realtimeSinceStartup - lastTapTime < 0.5f;
        lastTapTime = Time.realtimeSinceStartup;
        if (recentTap)
        {
            return;
        }
        Debug.Log("onTap");
    }
    
    public void onDoubleTap()
    {
        // The container stays active only when GraphScreen.hideGraph returns false.
        gameObject.SetActive(!GraphScreen.Instance.hideGraph(this));
    }
    
    //// longPressed and heldDown ////
    
    public void onGraphSplit(bool succeed = false)
    {
        Debug.Log("onGraphSplit");
        if (!succeed)
            return;
        LineGraph[] lineGraphs = graphs.GetComponentsInChildren<LineGraph>(true);
        // Inactive graphs are included. Index 0 stays in this container, while every later graph
        // is reparented by initGraph into a new container.
        for (int i = 1; i < lineGraphs.Length; i++)
        {
            GameObject c = Instantiate(GraphScreen.Instance.prefab);
            c.transform.SetParent(GraphScreen.Instance.itemsParent, false);
            c.GetComponent<GraphContainer>().initGraph(lineGraphs[i]);
        }
    }
    
    // confirmed longPress returns whether allows to split graph
    public bool onLongPressConfirmed()
    {
        bool toSplit = graphs.childCount > 1;
        Debug.Log("onLongPressConfirmed");
        return toSplit;
    }
    //// end longPressed and heldDown ////
    #endregion
    
    #region interface implementation
    private void showOverlay(String msg)
    {
        overlay.GetComponentInChildren<Text>().text = msg;
        overlay.gameObject.SetActive(true);
    }
    
    public void hideOverlay()
    {
        overlay.gameObject.SetActive(false);
    }
    
    public void initGraph(LineGraph g=null)
    {
        // Only graphs created here are initialized; an adopted graph keeps its series and data.
        bool fresh = g == null;
        
        // set new graph label here
        GetComponentsInChildren<Text>()[0].text = DataManager.Instance.graphLabels[transform.GetSiblingIndex()];
        
        g = g??Instantiate(prefab).GetComponent<LineGraph>();
        g.transform.SetParent(graphs, false);
        if (fresh) g.init(transform.GetSiblingIndex());
    }
    
    public LineGraph getLineGraph()
    {
        LineGraph g = graphs.GetChild(0).GetComponent<LineGraph>();
        // DetachChildren unparents every graph, not just the returned first one. GetChild(0)
        // requires at least one child.
        graphs.DetachChildren();
        return g;
    }
    
    public void addLineGraph(LineGraph g)
    {
        g.transform.SetParent(graphs, false);
    }
    
    public int graphCount()
    {
        return graphs.childCount;
    }
    
    public void exportImage()
    {
        
        RectTransform tran = this.transform as RectTransform;
        
        Vector3[] v = new Vector3[4];
        tran.GetWorldCorners(v);
        
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so v[0] and v[2]
        // are opposite corners.
        Vector3 bl = v[0];
        Vector3 tr = v[2];
        
        float width = tr.x - bl.x;
        float height = tr.y - bl.y;
        
        // xscale = screen_width / width
        float scale = Screen.width / width;
        // calculate coordsys y of bottom (BL_y)
        int b0 = Mathf.CeilToInt(bl.y * scale);
        // calculate coordsys y of top (TR_y)
        int b1 = Mathf.FloorToInt(tr.y * scale);
        
        // compose texture
        int bh = b1 - b0;
        // The bottom is rounded up and the top down so the strip stays inside the container. With
        // Screen.width 1080 and a width of 10 world units, scale is 108, and corners at y -2.5 and
        // 2.5 give b0 -270, b1 270 and a 540-row texture.
        var tex = new Texture2D(Screen.width, bh, TextureFormat.ARGB32, false);
        
        var rt1 = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        RenderTexture.active = rt1;
        Camera.main.targetTexture = rt1;
        
        /* hide button */
        GetComponentInChildren<Button>().gameObject.SetActive(false);
        /* render current img to tex */
        Camera.main.Render();
        
        // Rows are offset by half the screen height, treating the scaled world y as measured from
        // the screen's vertical middle. The read comes from RenderTexture.active, set to rt1
        // above.
        tex.ReadPixels(new Rect(0, Screen.height/2+b0, Screen.width, bh), 0, 0);
        tex.Apply();
        
        // Restoring the camera target and the active texture before destroying rt1 returns
        // rendering to the screen.
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        UnityEngine.Object.Destroy(rt1);
        
        /* reset button */
        GetComponentInChildren<Button>(true).gameObject.SetActive(true);
        
        // The name has one-second resolution, so two exports within the same second write the same
        // file.
        string name = DateTime.Now.ToString("yyyyMMddHHmmss");
        File.WriteAllBytes(Util.DataPath + "/" + name + ".png", tex.EncodeToPNG());
        
        MessageDialog.Show("Graph saved as " + name + ".png", new string[]{"OK"}, null);
        
    }
    
    public void unhide()
    {
        gameObject.SetActive(true);
        // Inactive graphs are included, so each one is reloaded for the current shared visible
        // range.
        foreach (LineGraph g in GetComponentsInChildren<LineGraph>(true))
        {
            g.resetGraph();
        }
    }
    #endregion
}
