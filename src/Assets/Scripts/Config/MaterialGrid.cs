/*
 * Holds inspector references for one material slot's sprite, inventory grid, label and effect.
 */
using UnityEngine;
public class MaterialGrid:MonoBehaviour
{
	public UISprite HeroPointSprite;
	public InventoryGrid inven;
	public UILabel nameLabel;
	public SKFXParticle effect;
}
