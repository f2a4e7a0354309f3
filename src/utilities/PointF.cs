/*
 * Mutable float x/y point with public fields. Clone gives a member-wise copy that is independent,
 * since both fields are values.
 */
using WelteRix.musicxml;
using System;

namespace WelteRix.utilities
{
    public class PointF : Clonable
    {
        public float x;
        public float y;
        public PointF(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public Object Clone()
        {
            PointF copy = (PointF)this.MemberwiseClone();
            return copy;
        }

        
    }
}
