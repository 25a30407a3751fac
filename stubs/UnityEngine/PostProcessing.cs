// Stand-in for Unity's Post Processing Stack (v1): the profile and its models are plain holders of the settings the scripts set.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract partial class PostProcessingModel
    {
        /// <summary>
        /// A plain auto-property in this stub, while the Post Processing Stack's setter also runs
        /// the model's OnValidate when it is set to true.
        /// </summary>
        public bool enabled { get; set; }
    }

    [Serializable]
    public partial class BloomModel : PostProcessingModel
    {
        [Serializable] public partial struct BloomSettings { public float intensity, threshold, softKnee, radius; public bool antiFlicker; }
        [Serializable] public partial struct Settings { public BloomSettings bloom; }
        public Settings settings { get; set; }
    }

    [Serializable]
    public partial class EyeAdaptationModel : PostProcessingModel
    {
        [Serializable] public partial struct Settings { public float minLuminance; }
        public Settings settings { get; set; }
    }

    [Serializable]
    public partial class AntialiasingModel : PostProcessingModel
    {
        public enum Method { Fxaa, Taa }
        [Serializable] public partial struct Settings { public Method method; }
        public Settings settings { get; set; }
    }

    public partial class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
        public EyeAdaptationModel eyeAdaptation = new EyeAdaptationModel();
        public AntialiasingModel antialiasing = new AntialiasingModel();
    }
}
