/*
 * Wraps a compiled pixel shader, loaded as a pack resource, so WPF can apply it to an element. It
 * exposes a color constant and an input sampler as dependency properties, and changing either one
 * pushes the new value into the shader register named in its registration.
 */
namespace ZenmeMex.Effects {
  using System;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Media.Effects;


  public class MouseMapColorizer : ShaderEffect {
    public MouseMapColorizer() {
      PixelShader pixelShader = new PixelShader();
      pixelShader.UriSource = new Uri("/ZenmeMex;component/Effects/MouseMapColorizer.ps", UriKind.Relative);
      this.PixelShader = pixelShader;

      // Pushes the default values into the shader at construction, since the register callbacks
      // otherwise run only when a value changes.
      this.UpdateShaderValue(FiltercolorProperty);
      this.UpdateShaderValue(InputProperty);

      this.DdxUvDdyUvRegisterIndex = -1;
    }

    /// <summary>
    /// Bound to constant register c0 and defaults to fully transparent black.
    /// </summary>
    public static readonly DependencyProperty FiltercolorProperty = DependencyProperty.Register("Filtercolor", typeof(System.Windows.Media.Color), typeof(MouseMapColorizer), new System.Windows.PropertyMetadata(System.Windows.Media.Color.FromArgb(0, 0, 0, 0), PixelShaderConstantCallback(0)));

    public virtual System.Windows.Media.Color Filtercolor {
      get {
        return ((System.Windows.Media.Color)(this.GetValue(FiltercolorProperty)));
      }
      set {
        this.SetValue(FiltercolorProperty, value);
      }
    }

    public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(MouseMapColorizer), 0);

    /// <summary>
    /// Brush object that is used as input.
    /// </summary>
    public virtual Brush Input {
      get {
        return (Brush)(this.GetValue(InputProperty));
      }
      set {
        this.SetValue(InputProperty, value);
      }
    }
  }
}
