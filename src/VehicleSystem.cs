/*
 * Base class for vehicle parts that take damage, draw power and carry colors, plus the condition
 * record they share over Photon. Subclasses supply the functional and non-functional callbacks,
 * which HandleImpact and ProcessRepair call after changing hit points. Start resets hit points and
 * then applies faction colors. The parent VehicleManager and DatabaseVehicle are looked up lazily
 * and cached. VehicleSystemCondition registers itself as a custom Photon type in its static
 * constructor, so it travels as a 16-byte packet.
 */
using System;
using System.IO;
using UnityEngine;
using ExitGames.Client.Photon;

public abstract class VehicleSystem : MonoBehaviour, ICustomizable
{
	/// <summary>
	/// Amount taken from the vehicle module on each ConsumePower call; VehicleStabilizer makes one
	/// such call per UpdateHover.
	/// </summary>
	public float powerConsumption = 0.01f;
	
	public VehicleSystemCondition systemCondition;

    [Header("Customization")]
    public CustomizationSet primary;
    public CustomizationSet secondary;
    public CustomizationSet detail;

    public string displayName = "System";

    /// <summary>
    /// Color indices that SetColor stores and ActivateInitColor reads; they are 0 until something
    /// assigns them.
    /// </summary>
    public int primaryColor
    {
        get;
        set;
    }
    public int secondaryColor
    {
        get;
        set;
    }
    public int detailColor
    {
        get;
        set;
    }

    private VehicleManager m_vehicleManager;
    /// <summary>
    /// Looked up once up the hierarchy and cached; Unity's null check on a destroyed manager causes
    /// a fresh lookup.
    /// </summary>
    public VehicleManager vehicleManager
    {
        get {
            if (m_vehicleManager == null)
            {
                m_vehicleManager = GetComponentInParent<VehicleManager>();
            }
            return m_vehicleManager;
        }
    }

    private DatabaseVehicle m_databaseVehicle;
    public DatabaseVehicle databaseVehicle
    {
        get
        {
            if(m_databaseVehicle == null)
            {
                m_databaseVehicle = GetComponentInParent<DatabaseVehicle>();
            }
            return m_databaseVehicle;
        }
    }

    protected bool isVehicleActive
    {
        get;
        set;
    }

    /// <summary>
    /// Hit points are reset to the maximum before colors are applied, so any hitPoints value set in
    /// the inspector is replaced at start.
    /// </summary>
    protected virtual void Start()
	{
        systemCondition.Initialize();
        ActivateInitColor();
    }

    /// <summary>
    /// Each set is applied only if it is valid. The color comes from the vehicle's faction palette
    /// at the stored index, so a DatabaseVehicle must be found on this object or a parent.
    /// </summary>
    public void ActivateInitColor()
    {
        if (primary.isValid)
        {
            primary.Set(AvatarColors.GetPrimary(databaseVehicle.faction, primaryColor));
        }
        if (secondary.isValid)
        {
            secondary.Set(AvatarColors.GetSecondary(databaseVehicle.faction, secondaryColor));
        }
        if (detail.isValid)
        {
            detail.Set(AvatarColors.GetDetail(databaseVehicle.faction, detailColor));
        }
    }

    /// <summary>
    /// Stores the index for later reapplication and applies the packet's color at once; any other
    /// color type is ignored.
    /// </summary>
    public void SetColor(ColorPacket colorPkt)
    {
        print("SET COLOR: "+colorPkt.colorType  +", "+colorPkt.id +", "+colorPkt.color);
        switch (colorPkt.colorType)
        {
            case ColorType.Primary:
                {
                    primaryColor = colorPkt.id;
                    primary.Set(colorPkt.color);
                    break;
                }
            case ColorType.Secondary:
                {
                    secondaryColor = colorPkt.id;
                    secondary.Set(colorPkt.color);
                    break;
                }
            case ColorType.Detail:
                {
                    detailColor = colorPkt.id;
                    detail.Set(colorPkt.color);
                    break;
                }
        }
    }

    public virtual void ActivateVehicle()
	{
		isVehicleActive = true;
	}

	public virtual void DeactivateVehicle()
	{
		isVehicleActive = false;
	}

	/// <summary>
	/// Damage is impact velocity divided by armour: 50 against armour 10 removes 5 points. The
	/// result stays between 0 and the maximum. At 0 the system is disabled, and the non-functional
	/// callback runs again on every further impact.
	/// </summary>
	public void HandleImpact(float impactVelocity)
	{
		systemCondition.hitPoints = Mathf.Clamp(systemCondition.hitPoints - (impactVelocity / systemCondition.armour), 0, systemCondition.maxHitPoints);

		if (systemCondition.hitPoints <= 0)
		{
			systemCondition.state = SystemState.Disabled;
			OnSystemBecomeNonFunctional();
		}
	}

	/// <summary>
	/// Adds repairRate up to the maximum. Any positive result re-enables the system, so the
	/// functional callback fires on every repair call, not only when the system leaves the disabled
	/// state.
	/// </summary>
	public void ProcessRepair()
	{
		systemCondition.hitPoints = Mathf.Min(systemCondition.hitPoints + systemCondition.repairRate, systemCondition.maxHitPoints);

		if (systemCondition.hitPoints > 0)
		{
			systemCondition.state = SystemState.Enabled;
			OnSystemBecomeFunctional();
		}
	}
	
	/// <summary>
	/// Delegates to the vehicle module, which takes the whole amount from the first generator that
	/// still has power and returns false if none does.
	/// </summary>
	protected bool ConsumePower()
	{
		return vehicleManager.vehicleModule.ConsumePower(powerConsumption);
	}

	protected abstract void OnSystemBecomeNonFunctional();

	protected abstract void OnSystemBecomeFunctional();
}

[System.Serializable]
public class VehicleSystemCondition
{
	public SystemState state = SystemState.Enabled;
	[Header("Stats")]
	public float maxHitPoints = 100f;
	public float hitPoints = 100f;
	public float armour = 10f;
	public float repairRate = 20f;

    #region Serialized Events
    /// <summary>
    /// Scratch buffer shared by writing and reading, guarded by locking on itself; 16 bytes hold
    /// one int and three floats of four bytes each.
    /// </summary>
    public static readonly byte[] memVehicleSystemCondition = new byte[16];

    static VehicleSystemCondition()
    {
        // The type is registered the first time the class is touched; if registration fails, the
        // error is only logged.
        if (PhotonPeer.RegisterType(typeof(VehicleSystemCondition), (byte)90, SerializeVehicleSystemCondition, DeserializeVehicleSystemCondition) == false)
        {
            Debug.LogError("VehicleSystemCondition failed to register with PhotonPeer");
        }
    }

    /// <summary>
    /// Writes state, maxHitPoints, hitPoints and armour in that order, and the reader must use the
    /// same order. repairRate is not sent, so received copies keep its default value.
    /// </summary>
    private static short SerializeVehicleSystemCondition(MemoryStream outStream, object customobject)
    {
        VehicleSystemCondition v = (VehicleSystemCondition)customobject;

        lock (memVehicleSystemCondition)
        {
            int index = 0;
            byte[] bytes = memVehicleSystemCondition;
            
            // State
            Protocol.Serialize((int)v.state, bytes, ref index);

            // Stats and whatnot
            Protocol.Serialize(v.maxHitPoints, bytes, ref index);            
            Protocol.Serialize(v.hitPoints, bytes, ref index);
            Protocol.Serialize(v.armour, bytes, ref index);

            // Write to the network
            outStream.Write(bytes, 0, 16);
        }

        return 16;  // 16 bytes sent
    }

    /// <summary>
    /// Reads a fixed 16 bytes whatever the length argument says and builds a new condition. The
    /// state is read into a local int and cast back after the lock is released.
    /// </summary>
    private static object DeserializeVehicleSystemCondition(MemoryStream inStream, short length)
    {
        VehicleSystemCondition v = new VehicleSystemCondition();

        int state = 0;

        lock (memVehicleSystemCondition)
        {
            inStream.Read(memVehicleSystemCondition, 0, 16);

            int index = 0;

            // State
            Protocol.Deserialize(out state, memVehicleSystemCondition, ref index);

            // Stats and whatnot
            Protocol.Deserialize(out v.maxHitPoints, memVehicleSystemCondition, ref index);            
            Protocol.Deserialize(out v.hitPoints, memVehicleSystemCondition, ref index);
            Protocol.Deserialize(out v.armour, memVehicleSystemCondition, ref index);
        }

        v.state = (SystemState)state;
        return v;
    }

	public float healthPercentage
	{
		get { return hitPoints / maxHitPoints; }
	}
    #endregion

	/// <summary>
	/// Called from VehicleSystem.Start, so every system begins at full health.
	/// </summary>
	public void Initialize()
	{
		hitPoints = maxHitPoints;
	}
}
