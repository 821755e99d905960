/*
 * Two keyframe records read from a PSSBinaryReader: one holds time and value, and the other adds
 * in and out tangents. Each field is read as a single in declaration order, so the binary layout
 * must follow that order.
 */
namespace VelroNor
{
    public class InterpolatedKeyframe
    {
        public float time;
        public float value;

        public InterpolatedKeyframe(PSSBinaryReader reader)
        {
            time = reader.ReadSingle();
            value = reader.ReadSingle();
        }
    }

    public class Keyframe
    {
        public float time;
        public float value;
        public float inTanget;
        public float outTangent;
        public Keyframe(PSSBinaryReader reader)
        {
            time = reader.ReadSingle();
            value = reader.ReadSingle();
            inTanget = reader.ReadSingle();
            outTangent = reader.ReadSingle();
        }
    }
}
