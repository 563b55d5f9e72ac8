/*
 * Tests for the components that set sorting layers and orders, a grid layout, scaling by the
 * screen's aspect ratio, Arabic text reshaping, and the Darkened colour extension. Objects are
 * created inside EngineHost.Build. Effects applied at startup are checked either right after Build
 * or after one EngineHost.Step. Other behaviour is triggered by direct calls or by name through
 * SendMessage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// Sorting layers and orders, grid layout, screen scaling, right-to-left text and darkened colours.
public class ComponentsLayoutTests : EngineTest
{
    /// <summary>
    /// A sprite renderer on a new object under parent (null leaves it at the root), with the given
    /// sorting order and world z.
    /// </summary>
    static SpriteRenderer Sprite(string name, Transform parent, int order = 0, float z = 0)
    {
        var s = new GameObject(name).AddComponent<SpriteRenderer>();
        s.transform.SetParent(parent);
        s.sortingOrder = order;
        s.transform.position = new Vector3(0, 0, z);
        return s;
    }

    [Fact]
    public void DarkenedLowersTheValueAndKeepsTheAlpha()
    {
        // Lowering the value from 0.8 to 0.6 scales every colour channel by 0.6 / 0.8 = 0.75.
        // Green 0.4 becomes 0.3, hue and saturation are kept, and alpha 0.5 is left alone.
        Color dark = new Color(0.8f, 0.4f, 0.4f, 0.5f).Darkened(0.2f);
        Assert.Equal(0.6f, dark.r, 3);
        Assert.Equal(0.3f, dark.g, 3);
        Assert.Equal(0.5f, dark.a);
    }

    [Fact]
    public void ContainerLayerSetsLayerByNameOrIdAndShiftsOrderKeepingRelativeOrder()
    {
        SpriteContainerLayer layer = null; SpriteRenderer a = null, b = null;
        EngineHost.Build(() =>
        {
            layer = new GameObject("container").AddComponent<SpriteContainerLayer>();
            // sortingLayerID holds a layer name here, and setLayerOnAwake applies it to the
            // children during Build.
            layer.sortingLayerID = "Front"; layer.setLayerOnAwake = true;
            a = Sprite("a", layer.transform, 3);
            b = Sprite("b", layer.transform, 7);
            // b is inactive and still receives the layer, so inactive children are included.
            b.gameObject.SetActive(false);
        });
        Assert.Equal("Front", b.sortingLayerName);
        layer.sortingOrder = 10;
        // SetLayerOrderMin moves the lowest child to 10 and shifts the rest by the same amount: 3
        // → 10 and 7 → 14.
        layer.SendMessage("SetLayerOrderMin");
        Assert.Equal((10, 14), (a.sortingOrder, b.sortingOrder));
        // SetLayerOrderMax moves the highest child to 10 instead: 14 → 10 and 10 → 6, keeping the
        // gap of 4.
        layer.SendMessage("SetLayerOrderMax");
        Assert.Equal((6, 10), (a.sortingOrder, b.sortingOrder));
        // The int overload takes a sorting layer id, and id 0 is Unity's Default layer. The string
        // overload also stores the name in sortingLayerID.
        layer.SetLayer(0);
        Assert.Equal("Default", a.sortingLayerName);
        layer.SetLayer("Back");
        Assert.Equal("Back", layer.sortingLayerID);
    }

    [Fact]
    public void LayerSettersPutRenderersOnTheirLayers()
    {
        SetRendererSpriteLayer one = null; SetRenderersSpriteLayer many = null; RenderTextMeshProOnSpriteLayer text = null;
        ParticleSpriteSorting particles = null; RenderQueueAdapter queue = null; SpriteRenderer listed = null, child = null;
        EngineHost.Build(() =>
        {
            one = new GameObject("one").AddComponent<SetRendererSpriteLayer>();
            one.gameObject.AddComponent<SpriteRenderer>();
            many = new GameObject("many").AddComponent<SetRenderersSpriteLayer>();
            listed = Sprite("listed", null);
            var group = new GameObject("group");
            child = Sprite("child", group.transform);
            child.gameObject.SetActive(false);
            // Renderers listed directly and renderers found under the listed objects, including
            // the inactive child, both receive the layer.
            many.renderers = new List<Renderer> { listed };
            many.gameObjects = new List<GameObject> { group };
            text = new GameObject("text").AddComponent<TMPro.TextMeshPro>().gameObject.AddComponent<RenderTextMeshProOnSpriteLayer>();
            particles = new GameObject("sparks").AddComponent<ParticleSystem>().gameObject.AddComponent<ParticleSpriteSorting>();
            var quad = new GameObject("quad").AddComponent<MeshRenderer>();
            quad.materials = new[] { new Material(Shader.Find("a")), new Material(Shader.Find("b")) };
            queue = quad.gameObject.AddComponent<RenderQueueAdapter>();
            // The expected 4005 is Unity's Overlay queue 4000 plus the offset 5. It is set on
            // every material and is already in place when Build returns.
            queue._target = RenderQueueAdapter.RenderTarget.Overlay; queue.renderQueue = 5;
        });
        Assert.All(queue.GetComponent<Renderer>().materials, m => Assert.Equal(4005, m.renderQueue));
        // The layer names are checked after one frame. With nothing configured, these components
        // put renderers on fixed layers: patient_2, VowelsTray for TextMeshPro, and DoctorTray
        // with order 500 for particles.
        EngineHost.Step();
        Assert.Equal("patient_2", one.GetComponent<Renderer>().sortingLayerName);
        Assert.Equal(("patient_2", "patient_2"), (listed.sortingLayerName, child.sortingLayerName));
        Assert.Equal("VowelsTray", text.GetComponent<Renderer>().sortingLayerName);
        var pr = particles.GetComponent<Renderer>();
        Assert.Equal(("DoctorTray", 500), (pr.sortingLayerName, pr.sortingOrder));
        // SetSortingLayer applies again at run time and still reaches the group's inactive child.
        many.SetSortingLayer("UI");
        Assert.Equal("UI", child.sortingLayerName);
    }

    [Fact]
    public void ZValueCommandsOrderFarthestFirst()
    {
        ZValueToSpriteLayer z = null; SpriteRenderer far = null, near = null;
        EngineHost.Build(() =>
        {
            z = new GameObject("z").AddComponent<ZValueToSpriteLayer>();
            // near sits at z 0 and far at z 5, and both carry a SpriteContainerLayer.
            near = Sprite("near", z.transform, 0, 0);
            far = Sprite("far", z.transform, 0, 5);
            near.gameObject.AddComponent<SpriteContainerLayer>();
            far.gameObject.AddComponent<SpriteContainerLayer>();
        });
        // Larger z comes first: far gets order 0 and near gets 1.
        z.SendMessage("OrganizeOrderInLayer");
        Assert.Equal((0, 1), (far.sortingOrder, near.sortingOrder));
        // OrganizeLayers uses the same far-to-near ranking but writes it into sortingLayerID,
        // giving ids 0 and 1.
        z.SendMessage("OrganizeLayers");
        Assert.Equal((0, 1), (far.sortingLayerID, near.sortingLayerID));
    }

    [Fact]
    public void GridLaysChildrenOutInASquareAlongItsDirection()
    {
        Grid grid = null;
        EngineHost.Build(() =>
        {
            grid = new GameObject("grid").AddComponent<Grid>();
            // The layout is fixed, with no random choice of the shorter line, over a 3 by 3 area.
            grid.randomSmallerLine = false; grid.size = new Vector2(3, 3);
            for (int i = 0; i < 5; i++) new GameObject("c" + i).transform.SetParent(grid.transform);
        });
        var kids = Utils.childrenList(grid.transform);
        // Five children make a row of three at y -0.5 with x -1, 0, 1, then a centred shorter row
        // of two at y 0.5 with x ±0.5. Each child is scaled to one third.
        grid.Reposition();
        Assert.Equal(new[] { new Vector3(-1, -0.5f), new Vector3(0, -0.5f), new Vector3(1, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, 0.5f) }, kids.Select(k => k.position));
        Assert.Equal(Vector3.one / 3, kids[4].localScale);
        // Putting the shorter line on the Left turns rows into columns: three at x 0.5 with y -1,
        // 0, 1, then two at x -0.5 with y ±0.5.
        grid.smallerLine = Grid.Direction.Left;
        grid.Reposition();
        Assert.Equal(new[] { new Vector3(0.5f, -1), new Vector3(0.5f, 0), new Vector3(0.5f, 1), new Vector3(-0.5f, -0.5f), new Vector3(-0.5f, 0.5f) }, kids.Select(k => k.position));
    }

    [Fact]
    public void ScaleToScreenSizeStretchesByTheAspectOverFourThirds()
    {
        // 1920x1080 is 16:9 = 1.7778, and 1.7778 / (4/3) = 1.3333 is the factor expected below.
        EngineHost.SetScreen(1920, 1080, 300);
        ScaleToScreenSize stretch = null, keep = null;
        EngineHost.Build(() =>
        {
            stretch = new GameObject("stretch").AddComponent<ScaleToScreenSize>();
            // The default type stretches only x. cancelSizingOnChildren gives the child the
            // inverse, so the child's world x scale is back to 1.
            stretch.cancelSizingOnChildren = true;
            new GameObject("child").transform.SetParent(stretch.transform);
            keep = new GameObject("keep").AddComponent<ScaleToScreenSize>();
            // DoNotStretch applies the same factor to y as well.
            keep.type = ScaleToScreenSize.Type.DoNotStretch;
        });
        EngineHost.Step();
        Assert.Equal(1.3334f, stretch.transform.localScale.x, 3);
        Assert.Equal(1f, stretch.transform.localScale.y);
        Assert.Equal(1f, stretch.transform.GetChild(0).lossyScale.x, 3);
        Assert.Equal(1.3334f, keep.transform.localScale.y, 3);
        // At 1360x1000, an aspect of 1.36, the new component is expected to keep a scale of one.
        EngineHost.SetScreen(1360, 1000, 264);
        var fourThirds = new GameObject("fourThirds").AddComponent<ScaleToScreenSize>();
        EngineHost.Step();
        Assert.Equal(Vector3.one, fourThirds.transform.localScale);
    }

    [Fact]
    public void ArabicTextComponentsWriteTheFixedText()
    {
        Fix3dTextCS mesh = null; FixGUITextCS gui = null; SetArabicTextExample example = null;
        EngineHost.Build(() =>
        {
            mesh = new GameObject("mesh").AddComponent<TextMesh>().gameObject.AddComponent<Fix3dTextCS>();
            mesh.text = "Hi \u0633\u0644\u0627\u0645 12";
            gui = new GameObject("gui").AddComponent<GUIText>().gameObject.AddComponent<FixGUITextCS>();
            gui.text = "Hello";
            example = new GameObject("example").AddComponent<GUIText>().gameObject.AddComponent<SetArabicTextExample>();
            example.text = "\u0644\u0627 1";
        });
        EngineHost.Step();
        // The Arabic letters come out in reverse order. The digits 12 become U+0661 U+0662 and
        // move ahead of them, while the Latin "Hi " stays in front.
        Assert.Equal("Hi \u0661\u0662 \u0645\u0627\u0644\u0633", mesh.GetComponent<TextMesh>().text);
        // Text with no Arabic letters passes through unchanged.
        Assert.Equal("Hello", gui.GetComponent<GUIText>().text);
        // The example writes its input, then a caption and the fixed form, in which the letters
        // are reversed and the digit is moved to the front. Only that tail is checked.
        Assert.EndsWith("\u0644\u0627 1\n\nWill appear correctly as:\n1 \u0627\u0644", example.GetComponent<GUIText>().text);
    }
}
