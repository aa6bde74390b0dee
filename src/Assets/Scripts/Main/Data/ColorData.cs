// The game's colours: each level's colour, and the colours of the stage being played (picked again at Reset).
namespace Main.Data
{
    using UnityEngine;

    public class ColorData
    {
        private static readonly Color[][] AreaColors =
        {
            // BASIC: LEVEL 1 - 10
            new[]
            {
                new Color(0.16f, 0.69f, 0.91f),
                new Color(0.30f, 0.76f, 0.38f),
                new Color(0.98f, 0.74f, 0.09f),
                new Color(0.98f, 0.50f, 0.18f),
                new Color(0.93f, 0.33f, 0.45f),
                new Color(0.66f, 0.40f, 0.85f),
                new Color(0.25f, 0.44f, 0.86f),
                new Color(0.09f, 0.63f, 0.58f),
                new Color(0.58f, 0.45f, 0.33f),
                new Color(0.30f, 0.31f, 0.36f),
            },
            // LUMINOUS: one per LuminousWorldConstant.LuminousLevelNameList
            new[]
            {
                new Color(0.36f, 0.95f, 0.96f),
                new Color(0.74f, 0.98f, 0.30f),
                new Color(1.00f, 0.90f, 0.30f),
                new Color(1.00f, 0.42f, 0.82f),
                new Color(0.60f, 0.50f, 1.00f),
                new Color(0.45f, 0.85f, 1.00f),
                new Color(1.00f, 0.60f, 0.35f),
                new Color(0.85f, 0.55f, 1.00f),
                new Color(0.55f, 1.00f, 0.75f),
                new Color(1.00f, 0.84f, 0.55f),
            },
        };

        /// <summary> how far the line being drawn is lightened towards white </summary>
        private static readonly float DrawLineLighten = 0.45f;

        private Color pointColor;
        private Color lineColor;
        private Color drawLineColor;

        public ColorData()
        {
            this.Pick(0, 0);
        }

        /// <summary> picks the colours of the stage being played (call at each stage set-up) </summary>
        public void Reset()
        {
            this.Pick(Game.SceneData.Instance.WorldNumber, Game.SceneData.AreaNumber);
        }

        public Color GetAreaColor(int world, int area)
        {
            return AreaColors[world][area];
        }

        public Color GetPointColor()
        {
            return this.pointColor;
        }

        /// <summary> a line traced to its end </summary>
        public Color GetLineColor()
        {
            return this.lineColor;
        }

        /// <summary> a line while it is being traced </summary>
        public Color GetDrawLineColor()
        {
            return this.drawLineColor;
        }

        private void Pick(int world, int area)
        {
            var color = this.GetAreaColor(world, area);
            this.pointColor = color;
            this.lineColor = color;
            this.drawLineColor = new Color(
                color.r + (1f - color.r) * DrawLineLighten,
                color.g + (1f - color.g) * DrawLineLighten,
                color.b + (1f - color.b) * DrawLineLighten);
        }
    }
}
