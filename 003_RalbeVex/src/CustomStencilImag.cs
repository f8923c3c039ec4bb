/*
 * Makes a UI Image write its own stencil value: as the material modifier, it hands the image a
 * material whose stencil test always passes and which replaces the buffer with stencilValue.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class CustomStencilImag : UIBehaviour, IMaterialModifier
{
	[Range(0f, 255f)]
	[SerializeField]
	private int stencilValue;

	public Image img;

	private Material stencilMaterial;

	public int StencilValue
	{
		get
		{
			return this.stencilValue;
		}
		set
		{
			if (value != this.stencilValue)
			{
				this.stencilValue = value;
				if (this.img != null)
				{
					// Marking the material dirty makes the image ask GetModifiedMaterial again, so
					// the new value is applied.
					this.img.SetMaterialDirty();
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		if (this.img == null)
		{
			this.img = base.GetComponent<Image>();
		}
	}

	public virtual Material GetModifiedMaterial(Material baseMaterial)
	{
		Material result = StencilMaterial.Add(baseMaterial, this.stencilValue, StencilOp.Replace, CompareFunction.Always, ColorWriteMask.All, 255, 255);
		// The material of the previous rebuild is given back.
		StencilMaterial.Remove(this.stencilMaterial);
		this.stencilMaterial = result;
		return result;
	}
}
