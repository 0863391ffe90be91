/*
 * Receives path geometry as lines and Bézier curves, each Bézier given by a start, two control
 * points and an end, grouped into figures.
 */
namespace WelriVio.Utility.Svg
{
    public interface IPathCreator
    {
        void AddBezier(SvgPoint start, SvgPoint firstControlPoint, SvgPoint secondControlPoint, SvgPoint end);
        void AddLine(SvgPoint start, SvgPoint end);
        void CloseFigure();
        void StartFigure(SvgPoint start, SvgPoint end);
        void AddBezier(float startX, float startY, float v1, float v2, float v3, float v4, float endpointX, float endpointY);
    }
}
