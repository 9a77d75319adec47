using UnityEngine;

public class Plant : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private float maxHeight;

    [SerializeField]
    private float _height;
    #endregion
    #region Properties
    public float Heigth
    {
        get
        {
            return _height;
        }
    }
    #endregion
    #region Functions/Methods
    /// <summary>
    /// Sets up the initial maximum height for the plant.
    /// </summary>
    /// <param name="waterSurfaceOffSet">
    /// The offset on the height of the water.
    /// </param>
    /// <param name="plantAssetOffSet">
    /// The offset on the height caused by a mistake in the asset.
    /// </param>
    public void Setup(float waterSurfaceOffSet, Vector3 plantAssetOffSet)
    {
        maxHeight = Mathf.Abs(transform.position.y - waterSurfaceOffSet - plantAssetOffSet.y);
    }

    /// <summary>
    /// Makes the plant grow to the new calculated height.
    /// </summary>
    /// <param name="newHeight">The new height to which this plant should grow to.</param>
    /// <param name="currentHeight">The current height of this plant.</param>
    public void Grow(double newHeight, double currentHeight)
    {
        if (newHeight > maxHeight) return;
        if (newHeight <= currentHeight || newHeight <= _height) return;
        var difference = (float)(newHeight - currentHeight);
        _height = (float)newHeight;
        transform.Translate(0, difference, 0);
    }
    #endregion
}
