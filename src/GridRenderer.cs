/*
 * Draws a debug overlay after the attached camera renders, using immediate-mode GL lines and one
 * lazily built material. It can draw a faint grid sized to the camera's orthographic view and red
 * outlines for every rectangle in the static regionArrays list. Creating a RegionData also places
 * a TextMeshPro label at the rectangle's center, through the static instance that Start records,
 * so RegionData needs Start to have run first. The region list is static and shared by all
 * instances.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GridRenderer : MonoBehaviour
{
    const int _zOffset = 4;
    const int _extraGridSize = 4;
    const int _zOffsetDebug = 3;

    public struct RegionData
    {
        public Vector2 size;
        public Vector2 origin;
        public string title;

        public RegionData(Vector3 origin_, Vector3 size_, string titile_ = "")
        {
            size = size_;
            origin = origin_;
            title = titile_;

            // _instance is null until Start runs. The label sits at origin plus half the size:
            // origin (2,4) with size (6,2) gives (5,5).
            _instance.PlaceText(titile_, origin.x + size.x/2, origin.y + size.y/2);
        }
    };

    public bool _drawLineGrid = false;
    private Camera _camera = null;
    private float _gridCellSize = 1.0f;
    public static List<RegionData> regionArrays = new List<RegionData>();
    private static GridRenderer _instance = null;

    public GameObject _textPrefab = null;
    public bool _drawRegions = false;
    public GameObject _regionsContainer = null; // for instantiate regioin
    public static Material lineMaterial;

    #region API

    static void CreateLineMaterial()
    {
        // The material is built once and reused by every later frame.
        if (!lineMaterial)
        {
            // Unity has a built-in shader that is useful for drawing
            // simple colored things.
            lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
                "SubShader { Pass { " +
                "    Blend SrcAlpha OneMinusSrcAlpha " +
                "    ZWrite Off Cull Off Fog { Mode Off } " +
                "    BindChannels {" +
                "      Bind \"vertex\", vertex Bind \"color\", color }" +
                "} } }");

            // HideAndDontSave keeps the runtime material and its shader out of the hierarchy and
            // out of saving.
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    void Start()
    {
        _camera = GetComponent<Camera>();
        _instance = this;
    }

    void OnPostRender()
    {
        if (!_drawLineGrid && !_drawRegions)
            return;

        // Grid extent in world units comes from the orthographic half-height; orthographicSize 5
        // gives 10 lines in each direction.
        int gridSize = (int)(_camera.orthographicSize * 2);

        CreateLineMaterial();
        lineMaterial.SetPass(0);
        // Every two vertices emitted before GL.End form one segment, and DrawReginData relies on
        // this open LINES block.
        GL.Begin(GL.LINES);

        GL.Color(new Color(1.0f, 1.0f, 1.0f, 0.2f));
        if (_drawLineGrid)
        {
            int gridCurrentCellNum = -gridSize / 2;
            Vector3 gridOriginPos = transform.position;
            // Snaps the origin to a cell boundary by truncating toward zero, then moves it one
            // cell further. With cell size 1, y 3.7 becomes 3 and then 4.
            gridOriginPos.y = (int)(gridOriginPos.y / _gridCellSize) * _gridCellSize;
            gridOriginPos.y += _gridCellSize;

            gridOriginPos.x = (int)(gridOriginPos.x / _gridCellSize) * _gridCellSize;
            gridOriginPos.x += _gridCellSize;

            // Draw grid for current window span
            for (int i = 0; i < (gridSize); ++i)
            {
                // Each pass adds one horizontal and one vertical line, each reaching gridSize
                // units to both sides of the snapped origin. The passes start gridSize/2 cells
                // below or left of the origin.
                GL.Vertex3(gridOriginPos.x + gridSize,
                    gridOriginPos.y + (gridCurrentCellNum + i) * _gridCellSize, _zOffset);
                GL.Vertex3(gridOriginPos.x - gridSize,
                    gridOriginPos.y + (gridCurrentCellNum + i) * _gridCellSize, _zOffset);

                GL.Vertex3(gridOriginPos.x + (gridCurrentCellNum + i) * _gridCellSize,
                    gridOriginPos.y + gridSize, _zOffset);
                GL.Vertex3(gridOriginPos.x + (gridCurrentCellNum + i) * _gridCellSize,
                    gridOriginPos.y - gridSize, _zOffset);
            }
        }

        if (_drawRegions)
        {
            DrawReginData();
        }

        GL.End();

    }

    private void DrawReginData()
    {
        GL.Color(new Color(1.0f, 0.0f, 0.0f, 1.0f));

        for (int i = 0; i < regionArrays.Count; ++i)
        {
            RegionData rd = regionArrays[i];
            int countLines = 10;
            for (int j = 0; j < countLines; ++j)
            {
                // Ten outlines shifted by 0.01 each make the rectangle border look thicker. They
                // are drawn at a z one less than the grid.
                float step = j * 0.01f;

                GL.Vertex3(rd.origin.x + step, rd.origin.y + step, _zOffset - 1.0f);
                GL.Vertex3(rd.origin.x + step, rd.origin.y + rd.size.y + step, _zOffset - 1.0f);

                GL.Vertex3(rd.origin.x + step, rd.origin.y + rd.size.y + step, _zOffset - 1.0f);
                GL.Vertex3(rd.origin.x + rd.size.x + step, rd.origin.y + rd.size.y + step, _zOffset - 1.0f);

                GL.Vertex3(rd.origin.x + rd.size.x + step, rd.origin.y + rd.size.y + step, _zOffset - 1.0f);
                GL.Vertex3(rd.origin.x + rd.size.x + step, rd.origin.y + step, _zOffset - 1.0f);

                GL.Vertex3(rd.origin.x + rd.size.x + step, rd.origin.y + step, _zOffset - 1.0f);
                GL.Vertex3(rd.origin.x + step, rd.origin.y + step, _zOffset - 1.0f);
            }
        }
    }

    public void PlaceText(string text, float x, float y)
    {
        var obj = Instantiate(_textPrefab);
        if (_regionsContainer != null)
        {
            // Without a container, the label stays at the scene root.
            obj.transform.parent = _regionsContainer.transform;
        }

        obj.transform.position = new Vector3(x, y, _zOffset - 1);
        // The prefab needs a TextMeshPro component for the text to be set.
        var txtMesh = obj.GetComponent<TextMeshPro>();
        txtMesh.text = text;
    }
    #endregion
}
