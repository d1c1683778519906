/*
 * Draws a cooldown as a pie chart on this object's mesh. UpdatePercentage clamps the fraction to
 * 0..1, shows the renderer and updates the chart. Hide turns the renderer off and blocks updates
 * until the indicator is unhidden. Start begins full.
 */
using UnityEngine;


public class CooldownIndicator : MonoBehaviour
{
    private PiechartMesh _pieChartMesh;
    private MeshRenderer _meshRenderer;
    private bool _running = true;

    private void Awake()
    {
        _pieChartMesh = gameObject.GetComponent<PiechartMesh>();
        _meshRenderer = gameObject.GetComponent<MeshRenderer>();
    }

    private void Start()
    {
        UpdatePercentage(1.0f);
    }

    public void UpdatePercentage(float percentage)
    {
        // While hidden, updates are dropped so they cannot re-enable the renderer.
        if( _running ) {

            if( ( _meshRenderer == null ) || ( _pieChartMesh == null ) ) {
                return;
            }
            
            if( ( !_meshRenderer.enabled ) ) {
                _meshRenderer.enabled = true;
            }

            float newPercentage = Mathf.Clamp(percentage, 0.0f, 1.0f);
            _pieChartMesh.UpdatePieChartValue(newPercentage);
        }
    }

    public void Hide(bool shouldHide)
    {
        if( ( _meshRenderer == null ) || ( _pieChartMesh == null ) ) {
            return;
        }

        _meshRenderer.enabled = ( !shouldHide );

        _running = !shouldHide;
    }
}
