/*
 * Each frame casts a ray forward against a layer mask and stretches two line renderers, sharing
 * one material, to the hit distance or to 200 units on a miss. An optional end-point object shows
 * at the hit, facing out of the surface, and hides otherwise.
 */
using UnityEngine;

public class BulletLaser : BulletChannel
{
	public Material _matLine;
	public GameObject _lineObj1;
	public GameObject _lineObj2;
	
	public GameObject _endPointObj;
	
	private LineRenderer _lineRenderer1;
	private LineRenderer _lineRenderer2;
	
    public LayerMask _rayLayerMask;
	public float _lineTexTiling = 0.1f;
	public float _scrollSpeed = -1.0f;
	public float _rayDistMax = 1000f;
	
	protected override void Awake()
	{
		base.Awake();
		
		_lineRenderer1 = _lineObj1.GetComponent<LineRenderer>();
		if(null == _lineRenderer1)
		{
			_lineRenderer1 = _lineObj1.AddComponent<LineRenderer>();
		}
		_lineRenderer1.SetWidth(1f, 1f);
		// Copying the material keeps the scrolling and scaling below off the assigned asset; the
		// second line reuses this copy.
		_lineRenderer1.sharedMaterial = new Material(_matLine);
		
		_lineRenderer2 = _lineObj2.GetComponent<LineRenderer>();
		if(null == _lineRenderer2)
		{
			_lineRenderer2 = _lineObj2.AddComponent<LineRenderer>();
		}
		_lineRenderer2.SetWidth(1f, 1f);
		_lineRenderer2.sharedMaterial = _lineRenderer1.sharedMaterial;
	}
	
	protected override void Start()
	{
	}
	
	protected void Update()
	{
		// 贴图滚动
		_lineRenderer1.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(Time.time * _scrollSpeed, 0));
		
		RaycastHit ray;
        if(Physics.Raycast(transform.position, transform.forward, out ray, _rayDistMax, _rayLayerMask))
		{	
			_lineRenderer1.SetPosition(1, ray.distance * Vector3.forward);
			// Tiling grows with length so texture density stays constant: tiling 0.1 over a
			// 30-unit hit gives 3 repeats.
			_lineRenderer1.sharedMaterial.mainTextureScale = new Vector2(_lineTexTiling * ray.distance, _lineRenderer1.sharedMaterial.mainTextureScale.y);
			
			_lineRenderer2.SetPosition(1, ray.distance * Vector3.forward);
			if(_endPointObj)
			{
				_endPointObj.SetActive(true);
				
				// Pulled 1% of the way back toward the emitter so the end point sits just off the
				// surface.
				_endPointObj.transform.position = ray.point + (transform.position - ray.point) * 0.01f;
				_endPointObj.transform.rotation = Quaternion.LookRotation(ray.normal, transform.up);
			}
		}
		else
		{
			if(_endPointObj)
			{
				_endPointObj.SetActive(false);
			}
			
			float rayDist = 200f;
			_lineRenderer1.SetPosition(1, rayDist * Vector3.forward);
			_lineRenderer1.sharedMaterial.mainTextureScale = new Vector2(_lineTexTiling * rayDist, _lineRenderer1.sharedMaterial.mainTextureScale.y);
			
			_lineRenderer2.SetPosition(1, rayDist * Vector3.forward);
		}
	}
}
