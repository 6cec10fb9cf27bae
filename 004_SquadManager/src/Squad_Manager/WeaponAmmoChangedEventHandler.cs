using Squad_Manager.Equipment;

namespace Squad_Manager
{
    /// <summary>Raised when a weapon's ammunition count changes.</summary>
    /// <param name="sender">The weapon whose ammunition changed.</param>
    /// <param name="ammoRemaining">Rounds left in the weapon.</param>
    /// <param name="ammoMax">The weapon's full ammunition capacity.</param>
    public delegate void WeaponAmmoChangedEventHandler(Weapon sender, int ammoRemaining, int ammoMax);
}
