/*
 * A planting bin the player fills in two steps through the trigger prompt, first soil and then a
 * seed; once both flags are set it cannot be activated. While active it previews the next step
 * with the build material, and deactivation redraws the bin from its flags.
 */
using UnityEngine;

public class BioDomeBin : ActionTrigger
{
  public Renderer soil;
  public Material soilMaterial;
  public Renderer plant;
  public Material plantMaterial;
  public Material buildMaterial;
  public bool hasSoil;
  public bool hasPlant;

  protected override bool canBeActivated
  {
    get
    {
      if (this.hasSoil)
        return !this.hasPlant;
      return true;
    }
  }

  private void Start()
  {
    this.ResetBin();
  }

  private void ResetBin()
  {
    if (this.hasSoil)
    {
      this.soil.enabled = true;
      this.soil.material = this.soilMaterial;
    }
    else
      this.soil.enabled = false;
    if (this.hasPlant)
    {
      this.plant.enabled = true;
      this.plant.material = this.plantMaterial;
    }
    else
      this.plant.enabled = false;
  }

  protected override string OnActivate()
  {
    if (!this.hasSoil)
    {
      this.soil.enabled = true;
      this.soil.material = this.buildMaterial;
      return "Add Soil";
    }
    if (!this.hasPlant)
    {
      this.plant.enabled = true;
      this.plant.material = this.buildMaterial;
      return "Plant Seed";
    }
    return string.Empty;
  }

  protected override void OnDeactivate()
  {
    this.ResetBin();
  }

  protected override bool OnPerformAction()
  {
    // Sets the next missing flag and always returns true, so the base class deactivates the bin
    // and ResetBin swaps the preview for the real material.
    if (!this.hasSoil)
    {
      this.hasSoil = true;
      return true;
    }
    if (this.hasPlant)
      return true;
    this.hasPlant = true;
    return true;
  }
}
