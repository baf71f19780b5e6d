namespace ZenmeMex.Effects {
  using System;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Media.Effects;

  /// <summary>
  /// A custom shader effect that colorizes its input using a palette
  /// </summary>
  public class HeatmapColorizer : ShaderEffect {
    public HeatmapColorizer() {
      PixelShader pixelShader = new PixelShader();
  		// The .ps file must be compiled into the ZenmeMex assembly as a resource, or this relative
  		// pack URI cannot resolve.
  		pixelShader.UriSource = new Uri("/ZenmeMex;component/Effects/HeatmapColorizer.ps", UriKind.Relative);
      this.PixelShader = pixelShader;

      this.UpdateShaderValue(InputProperty);
      // Pushes initial sampler values to the shader; Palette is sampler register 1, so the shader
      // must read it from s1.
      this.UpdateShaderValue(PaletteProperty);

      // -1 reserves no register for the DDX/DDY derivatives.
      this.DdxUvDdyUvRegisterIndex = -1;
    }

    //
    // A dependency property to allow us to set Input.
    //
    // Set as the implicit input, the visual to which the effect is applied.
    public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(HeatmapColorizer), 0);

    /// <summary>
    /// Brush object that is used as input.
    /// </summary>
    public virtual Brush Input {
      get {
        return (Brush)(GetValue(InputProperty));
      }
      set {
        SetValue(InputProperty, value);
      }
    }


    //
    // A dependency property to allow us to set Palette.
    //
    public static readonly DependencyProperty PaletteProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Palette", typeof(HeatmapColorizer), 1);
  
    /// <summary>
    /// Brush object that is used as Palette.
    /// </summary>
    public virtual Brush Palette {
      get {
        return (Brush)(GetValue(PaletteProperty));
      }
      set {
        SetValue(PaletteProperty, value);
      }
    }
  }


}
