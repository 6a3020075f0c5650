using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	/// <summary>
	/// The road is a drum rotated about its X axis; linear speed is turned into degrees using the
	/// radius.
	/// </summary>
	public class CylinderWorld : MonoExtended
	{
		private float _currentSpeed = 0;
		private float _rotSpeed;

		public float Radius = 10;
		public float InverseRadius { get; private set; }

		[SerializeField]
		private float _targetSpeed = 1.8f;
		public float Acceleration = 1.5f;
		public float TargetSpeed { get { return _targetSpeed; } set { _targetSpeed = value; } }
		public float CurrentSpeed { get { return _currentSpeed; } set { _currentSpeed = value; } }

		public MeshCollider Collider { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			Init();
		}

		public override void CacheComponents()
		{
			base.CacheComponents();
			Collider = this.GetComponent<MeshCollider>()
				?? GetComponentInChildren(typeof(MeshCollider)) as MeshCollider;
		}

		public void Init()
		{
			// Radius must be non-zero. Init must run again after Radius changes,
			// because _rotSpeed is cached here.
			InverseRadius = 1 / Radius;
			// Example: radius 10 gives -5.73 degrees per unit of _currentSpeed.
			_rotSpeed = -(Mathf.Rad2Deg * InverseRadius);
		}

		private void Update()
		{
			Mathr.SeekLinear(ref _currentSpeed, _targetSpeed, Acceleration * RTime.SmoothDelta);

			// _rotSpeed converts linear speed to degrees, so the turn rate is proportional to
			// _currentSpeed.
			transform.Rotate(_rotSpeed * _currentSpeed * RTime.SmoothDelta, 0, 0);
		}

		public void Rotate(float amount)
		{
			transform.Rotate(amount, 0, 0);
		}
	}
}
