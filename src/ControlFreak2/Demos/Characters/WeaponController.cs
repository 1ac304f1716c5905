/*
 * Manages the player's weapons. Each entry in projectileList owns a pool of inactive bullet
 * objects built in Start. SpawnBullet, which nothing in this class calls, takes the first inactive
 * pooled bullet, detaches it at a fire point and pushes it forward with a random force. Update
 * reads the fire input each frame and, while the current weapon has ammo, PressFire copies that
 * state into the player's Animator and the camera's aiming flag. All per-weapon arrays are indexed
 * by selectedWeapon, and ammo and availability are saved through PlayerPrefsX on every counter
 * refresh. Pressing E advances selectedWeapon with wraparound, and a coroutine keeps advancing
 * past unavailable weapons before SelectWepon activates the matching child.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ClockStone;
using TMPro;
using UnityEngine.UI;
namespace ControlFreak2.Demos.Characters {

public class WeaponController : MonoBehaviour {
	[System.Serializable]
	public class projectile
	{
		public string name;

		[Header("Bullets")]
		public GameObject bulletPrefab;
		[Header("Weapon")]
		public GameObject weapon;
		[Header("Muzzleflare")]
		public GameObject muzzleflare;
		[Header("Speed")]
		public float min;
		/// <summary>
		/// The Random.Range bounds for the launch force are min and max; for example, min 500 and
		/// max 800 gives each shot a push somewhere between them.
		/// </summary>
		[Header("Speed")]
		public float max;
		/// <summary>
		/// Shotgun pellet s is placed at shotgunLocator[s], so this count must not exceed the
		/// number of locators.
		/// </summary>
		public int shotgunPellets;
		/// <summary>
		/// Sets the pool size. When every pooled bullet is active, a shot still spends ammo but
		/// launches nothing.
		/// </summary>
		public int amountOfBullets;
		public List<GameObject> bulletList;

		/// <summary>
		/// Replaces bulletList with a fresh pool, parenting each bullet to the weapon at local
		/// origin. It stores the weapon transform in parentObj on whichever projectile component
		/// the bullet carries.
		/// </summary>
		public void CreateBullet()
		{
			bulletList = new List<GameObject>();

			for (int i = 0; i < amountOfBullets; i++)
			{
				GameObject bullet = Instantiate(bulletPrefab);
				bullet.SetActive(false);
				bulletList.Add (bullet);
				bullet.transform.parent = weapon.transform;
				bullet.transform.localPosition = new Vector3 (0, 0, 0);
				if (bullet.GetComponent<ExplodingProjectile>() != null) 
						bullet.GetComponent<ExplodingProjectile>().parentObj = bullet.transform.parent;
				if (bullet.GetComponent<Grenade>() != null) 
					bullet.GetComponent<Grenade>().parentObj = bullet.transform.parent;
				if (bullet.GetComponent<RPG_Projectile> () != null) 
					bullet.GetComponent<RPG_Projectile> ().parentObj = bullet.transform.parent;

			}
		}
	}

	public projectile[] projectileList;
	[Header("Arreys")]
	public Transform[] shotgunLocator;
    public Transform[] firePoint;
    /// <summary>
    /// GetWeaponStatus replaces both of these arrays from PlayerPrefs, so their lengths then come
    /// from saved data rather than the inspector.
    /// </summary>
    public bool[] isAvailable;
    public int[] bulletsCounter;
    public Sprite[] Image;
	[Header("WeaponPanel")]
	public TextMeshProUGUI bulletText;
	string buttonName = "Fire1";
	public Button weaponChangeButton;
	[Header("MSC")]
	public int selectedWeapon;
	int previousSelectedWeapon;
	bool isShooting;
	GameObject player;
	/// <summary>
	/// Because this is never assigned here, it stays KeyCode.None and the key check in Update is
	/// skipped.
	/// </summary>
	KeyCode key;
	int tutorialCondition;
	CameraScript cameraScript;
	PlayerHealth playerHealth;

    void Start()
    {
		player = GameObject.Find("Player");
		cameraScript = FindObjectOfType<CameraScript>();
		playerHealth = FindObjectOfType<PlayerHealth>();
		// GetInt returns 0 when the key is absent, so a first run keeps the inspector arrays.
		tutorialCondition = PlayerPrefs.GetInt("tutorialCondition");
		if (tutorialCondition >= 2)
		{
		GetWeaponStatus();
		}
		// The loop starts at 1, so weapon 0 gets no pool; PressFire also refuses to fire index 0.
		for (int i = 1; i < projectileList.Length; i++)
		{
			projectileList[i].CreateBullet();
		}


	}
	



		

    void Update()
	{

		// Recorded before any switch so NextWepon and the coroutine can tell whether the selection
		// changed this frame.
		previousSelectedWeapon = selectedWeapon;

		isShooting = (key != KeyCode.None ? CF2Input.GetKey(key) : false)
		|| (!string.IsNullOrEmpty(buttonName) ? CF2Input.GetButton(buttonName) : false);

		// Because PressFire only runs when there is ammo, the Animator is not updated here once
		// the counter hits 0; SpawnBullet clears Shooting in that case.
		if (bulletsCounter [selectedWeapon] >= 1) 
		
		{
			PressFire ();

		} 

		if (Input.GetKeyDown (KeyCode.E)) 
		{
			NextWepon ();

		}
	
    }

	void OnAudioCompleteleyPlayed(AudioObject audioObj)
	{
		Debug.Log("Finished playing "+audioObj.audioID + " with clip " + audioObj.primaryAudioSource.clip.name);
	}
	

	/// <summary>
	/// Writes under the same keys GetWeaponStatus reads, and RefreshBulletCounter calls it after
	/// every shot.
	/// </summary>
	public void SetWeaponStatus()
	{
		PlayerPrefsX.SetBoolArray("isAvailable", isAvailable);
		PlayerPrefsX.SetIntArray("bulletsCounter", bulletsCounter);
	}

	public void GetWeaponStatus()
	{
		isAvailable = PlayerPrefsX.GetBoolArray("isAvailable");
		bulletsCounter = PlayerPrefsX.GetIntArray("bulletsCounter");
	}

	public void PressFire ()
	{
		// All four conditions must hold; a dead player or the empty slot 0 never starts the
		// shooting animation.
		if (bulletsCounter[selectedWeapon] >= 1 && isAvailable[selectedWeapon] && selectedWeapon!=0 && !playerHealth.isDead)
		{
			player.GetComponent<Animator>().SetBool("Shooting", isShooting);
			player.GetComponent<Animator>().SetInteger("WeaponType", selectedWeapon);
			cameraScript.isAiming = isShooting;


		}
	


	}
	/// <summary>
	/// Plays a sound chosen by index, then branches: index 6 fires shotgun pellets, index 8 fires
	/// without a muzzle flare, and every other index fires one bullet from its firePoint.
	/// </summary>
	public void SpawnBullet ()
	{ 

		if (bulletsCounter[selectedWeapon] >= 1) 
		{


			if (selectedWeapon == 1)
			{
				AudioController.Play("Pistol");
			} 
			if (selectedWeapon == 2 || selectedWeapon == 3 ) {
				AudioController.Play ("AssaultRifle");
			} 
		if (selectedWeapon == 4) {
				AudioController.Play ("MiniGun");
			} 
		if (selectedWeapon == 5) {
				AudioController.Play ("RPG");

			}
		if (selectedWeapon == 6) {
				AudioController.Play ("ShotGun");

			}
		if (selectedWeapon == 7) {
				AudioController.Play ("SubMachineGun");
			} 

		}



		if (bulletsCounter[selectedWeapon] >= 1 && selectedWeapon != 6 && selectedWeapon !=8)
        {
			    
			projectileList[selectedWeapon].muzzleflare.GetComponent<ParticleSystem>().Play();
			bulletsCounter[selectedWeapon]--;
			RefreshBulletCounter ();


			// Takes the first inactive bullet in pool order and stops at it with the break.
			for (int i = 0; i < projectileList[selectedWeapon].bulletList.Count; i++)
			{


				if (projectileList[selectedWeapon].bulletList[i].activeInHierarchy == false)
				{

					projectileList[selectedWeapon].bulletList[i].transform.position = firePoint [selectedWeapon].position;
					projectileList[selectedWeapon].bulletList[i].transform.rotation = firePoint [selectedWeapon].rotation;
					// Unparenting lets the bullet fly independently of the moving weapon.
					projectileList[selectedWeapon].bulletList[i].transform.parent = null;
					projectileList[selectedWeapon].bulletList[i].SetActive(true);
					projectileList[selectedWeapon].bulletList[i].GetComponent<Rigidbody>().AddForce(firePoint[selectedWeapon].forward * UnityEngine.Random.Range(projectileList[selectedWeapon].min, projectileList[selectedWeapon].max));

					break;
				}

			}
				

		}

		if (bulletsCounter[selectedWeapon] >= 1 && selectedWeapon == 6)
		{
			projectileList[selectedWeapon].muzzleflare.GetComponent<ParticleSystem>().Play();
			bulletsCounter[selectedWeapon]--;
			RefreshBulletCounter ();
			// Each pellet rescans from the start; bullets activated by earlier pellets are now
			// active, so each pellet takes the next free one.
			for (int s = 0; s < projectileList [selectedWeapon].shotgunPellets; s++) {
				for (int i = 0; i < projectileList[selectedWeapon].bulletList.Count; i++)
				{

					if (projectileList[selectedWeapon].bulletList[i].activeInHierarchy == false)
					{
						projectileList[selectedWeapon].bulletList[i].transform.position = shotgunLocator[s].position;
						projectileList[selectedWeapon].bulletList[i].transform.rotation = shotgunLocator[s].rotation;
						projectileList[selectedWeapon].bulletList[i].transform.parent = null;
						projectileList[selectedWeapon].bulletList[i].SetActive(true);
						projectileList[selectedWeapon].bulletList[i].GetComponent<Rigidbody>().AddForce(shotgunLocator[s].forward * UnityEngine.Random.Range(projectileList[selectedWeapon].min, projectileList[selectedWeapon].max));

						break;
					}

				}
			}

		}

		if (bulletsCounter[selectedWeapon] >= 1 && selectedWeapon == 8)
		{

			bulletsCounter[selectedWeapon]--;
			RefreshBulletCounter ();
		
				for (int i = 0; i < projectileList[selectedWeapon].bulletList.Count; i++)
				{

					if (projectileList[selectedWeapon].bulletList[i].activeInHierarchy == false)
					{
						projectileList[selectedWeapon].bulletList[i].transform.position = firePoint[selectedWeapon].position;
						projectileList[selectedWeapon].bulletList[i].transform.rotation = firePoint[selectedWeapon].rotation;
						projectileList[selectedWeapon].bulletList[i].transform.parent = null;
						projectileList[selectedWeapon].bulletList[i].SetActive(true);
						projectileList[selectedWeapon].bulletList[i].GetComponent<Rigidbody>().AddForce(firePoint[selectedWeapon].forward * UnityEngine.Random.Range(projectileList[selectedWeapon].min, projectileList[selectedWeapon].max));

						break;
					}

				}
			
		}

	else if (bulletsCounter[selectedWeapon] < 1)
			
		{
			// Runs only when the counter is below 1, because this else pairs with the index 8
			// check and its condition does not depend on the index.
			player.GetComponent<Animator>().SetBool("Shooting", false);
		}
	
	}



	public void SelectWepon ()
	{
		// Updates the button sprite and ammo text, then enables only the child whose position
		// equals selectedWeapon.
		weaponChangeButton.GetComponent<Image> ().sprite = Image [selectedWeapon];



		RefreshBulletCounter ();
		int i = 0;
        foreach (Transform childTransforms in transform)
        {


            if (i == selectedWeapon)
            {
                childTransforms.gameObject.SetActive(true);
            }
            else
            {
                childTransforms.gameObject.SetActive(false);
            }
            i++;
        }
		// The unlock requires weapons 1 through 8 to all be available, which needs isAvailable to
		// have at least nine entries.
		if (isAvailable[1] && isAvailable[2] && isAvailable[3] && isAvailable[4] && isAvailable[5] && isAvailable[6] && isAvailable[7] && isAvailable[8])
		{
			GooglePlayManager.UnlockAchivement("ACHIEVEMENT_ID_PLACEHOLDER");
		}

	}

	public void NextWepon()
	{
		
		// Switching is blocked while shooting or inside a car.
		if (isShooting == false && !cameraScript.insideCar)
		{
			// This coroutine is started both before and after the increment. Each instance resumes
			// later and skips any unavailable weapon it finds selected.
			StartCoroutine (IncrementCorotine());
			if (isAvailable[selectedWeapon] == true)
			{


				// Wraps on child count. For example, with 9 children, index 8 becomes 0.
				if (selectedWeapon >= transform.childCount - 1)
				{
					selectedWeapon = 0;
				}

				else
				{

					selectedWeapon++;
				
				}
				if (isAvailable[selectedWeapon] == true)
				{
					weaponChangeButton.GetComponent<Image> ().sprite = Image [selectedWeapon];
					AudioController.Play("WeaponChange");
					if (previousSelectedWeapon != selectedWeapon)
					{
						SelectWepon();
					}
				}

				StartCoroutine (IncrementCorotine());
			}
		
		}

	}

	public void RefreshBulletCounter()
	{
		bulletText.text = bulletsCounter [selectedWeapon].ToString ();
		SetWeaponStatus ();

	}

	IEnumerator IncrementCorotine()
	{
		// A zero-second wait still defers the rest until a later frame, after NextWepon has
		// finished changing selectedWeapon.
		yield return new WaitForSeconds(0);

		
		if (isAvailable[selectedWeapon] == false)
		{
			// Steps forward with the same wraparound as NextWepon until it lands on an available
			// index, refreshing the UI and selection when that index differs from the start of the
			// frame.
			while (isAvailable[selectedWeapon] == false)
			{

				if (selectedWeapon >= transform.childCount - 1)
				{
					selectedWeapon = 0;
				}

				else
				{

					selectedWeapon++;
				}
				if (isAvailable[selectedWeapon] == true)
				{
					weaponChangeButton.GetComponent<Image> ().sprite = Image [selectedWeapon];

					if (previousSelectedWeapon != selectedWeapon)
					{
						SelectWepon();
					}
				}
			}
		
		}
	}


}
}
