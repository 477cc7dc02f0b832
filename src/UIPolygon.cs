/*
 * Draws nothing and acts as an invisible raycast target whose clickable area is the sibling
 * PolygonCollider2D's shape rather than its rectangle. The mesh is cleared, and each hit test
 * converts the screen point to world space and checks it against the collider.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PolygonCollider2D))]
public class UIPolygon : Image
{
    private PolygonCollider2D _polygon;

    private PolygonCollider2D polygon
    {
        get
        {
            if (_polygon == null)
                _polygon = GetComponent<PolygonCollider2D>();
            return _polygon;
        }
    }

    protected UIPolygon()
    {
        this.useLegacyMeshGeneration = true;
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Clearing the mesh leaves no visible geometry, but the Graphic can still receive
        // raycasts.
        vh.Clear();
    }

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        // The point is converted through eventCamera (none on an overlay canvas) onto this rect in
        // world space, where the collider's points live.
        Vector3 worldPoint;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPoint, eventCamera, out worldPoint);
        return polygon.OverlapPoint(worldPoint);
    }
}
