/*
 * Grays out whatever the element it is applied to renders, using a compiled pixel shader stored as
 * an embedded resource. Every instance shares one static PixelShader, loaded the first time the
 * class is used. The Input brush feeds sampler register 0, and DesaturationFactor feeds shader
 * constant register 0. The factor is coerced so that only values from 0 to 1 are ever stored.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Soltenor.Presentation.UI.Styles.Effects.Grayscale
{
    public class GrayscaleEffect : ShaderEffect
    {
        private static readonly PixelShader Shader = CreateGrayscaleShader();

        private static PixelShader CreateGrayscaleShader()
        {
            PixelShader pixelShader = new PixelShader();
            Assembly assembly = typeof(GrayscaleEffect).Assembly;

            // The resource is matched by name suffix, ignoring case, so the namespace prefix that
            // the build adds to the resource name does not matter. If nothing matches, the shader
            // is returned without any source.
            var psStream = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith("GrayscaleEffect.ps",
                    System.StringComparison.OrdinalIgnoreCase));

            if (!string.IsNullOrWhiteSpace(psStream))
            {
                pixelShader.SetStreamSource(assembly.GetManifestResourceStream(psStream));
            }

            return pixelShader;
        }

        public GrayscaleEffect()
        {
            PixelShader = Shader;

            // Both properties are pushed to the shader once by hand, because their default values
            // never raise the change callbacks that normally update the registers.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(DesaturationFactorProperty);
        }
        #region Dependency properties

        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(GrayscaleEffect), 0);

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public static readonly DependencyProperty DesaturationFactorProperty =
            DependencyProperty.Register("DesaturationFactor",
                                        typeof(double),
                                        typeof(GrayscaleEffect),
                                        new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0), CoerceDesaturationFactor));

        public double DesaturationFactor
        {
            get { return (double)GetValue(DesaturationFactorProperty); }
            set { SetValue(DesaturationFactorProperty, value); }
        }

        private static object CoerceDesaturationFactor(DependencyObject d, object value)
        {
            GrayscaleEffect e = (GrayscaleEffect)d;
            double newFactor = (double)value;
            // Example: with a current factor of 0.5, setting 1.5 or -0.2 leaves 0.5 in place,
            // while setting 0.8 stores 0.8.
            if (newFactor < 0.0 || newFactor > 1.0)
            {
                return e.DesaturationFactor; // Reject any invalid value. Keep the current factor.
            }

            return newFactor;
        }

        #endregion
    }
}
