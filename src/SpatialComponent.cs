/*
 * Abstract base for components that have a place on screen. From a pixel rectangle it derives
 * size, half size, a scale relative to 14 px and a motion offset. It keeps a Position's Center and
 * Motion, the integer Rectangle and its top-left Location consistent with one another. Reposition
 * changes size and position together, while SetPosition moves the center and recomputes everything
 * else using the current size.
 */
using System;

using System.Xml.Linq;

using Microsoft.Xna.Framework;

namespace ParticleManLibrary
{
    namespace Entities
    {
        namespace Components
        {
            namespace Spatial
            {
                public abstract class SpatialComponent : Component
                {
                    float motionAdjustment;
                    bool isThickerBottom;

                    Position position;
                    Vector2 location;
                    Vector2 size;
                    Vector2 halfSize;
                    Rectangle rectangle;
                    float scale;

                    protected Position Position
                    {
                        get { return position; }
                        private set { position = value; }
                    }

                    protected Vector2 Location
                    {
                        get { return location; }
                        private set { location = value; }
                    }

                    protected Vector2 Size
                    {
                        get { return size; }
                        private set { size = value; }
                    }

                    protected Vector2 HalfSize
                    {
                        get { return halfSize; }
                        private set { halfSize = value; }
                    }

                    protected Rectangle Rectangle
                    {
                        get { return rectangle; }
                        private set { rectangle = value; }
                    }

                    protected float Scale
                    {
                        get { return scale; }
                        private set { scale = value; }
                    }

                    protected SpatialComponent(Entity entity, XElement componentElement, Rectangle rectangle)
                        : base(entity, componentElement)
                    {
                        // bool.Parse throws on text other than true or false. IsThickerBottom adds
                        // 20 px of height below the given top edge, which also moves the center 10
                        // px down; the rectangle is a value copy, so the caller's rectangle is
                        // unchanged.
                        isThickerBottom = componentElement.Attribute("IsThickerBottom") != null && bool.Parse(componentElement.Attribute("IsThickerBottom").Value);
                        if (isThickerBottom)
                        {
                            rectangle.Height += 20;
                        }

                        Position = new Position();
                        Reposition(rectangle);
                    }

                    public void SetPosition(Position newPosition)
                    {
                        SetPosition(newPosition.Center);
                    }

                    public void SetPosition(Vector2 newPosition)
                    {
                        Position.Center = newPosition;
                        // Motion is the rounded top-left corner minus motionAdjustment; for
                        // example, a center of (24,34) with half size 14 and scale 2 gives (10 -
                        // 2.2, 20 - 2.2) = (7.8, 17.8).
                        Position.Motion = new Vector2((int)Math.Round(Position.Center.X - HalfSize.X) - motionAdjustment, (int)Math.Round(Position.Center.Y - HalfSize.Y) - motionAdjustment);
                        Rectangle = new Rectangle((int)Math.Round(Position.Center.X - HalfSize.X), (int)Math.Round(Position.Center.Y - HalfSize.Y), (int)Math.Round(Size.X), (int)Math.Round(Size.Y));
                        Location = new Vector2(Rectangle.Left, Rectangle.Top);
                    }

                    public void Reposition(Rectangle rectangle)
                    {
                        Size = new Vector2(rectangle.Width, rectangle.Height);
                        HalfSize = Size / 2;
                        // Scale is the width over 14 px, so 28 px gives 2.0, and the motion
                        // adjustment is 1.1 times that scale.
                        Scale = GetScaleAtSize((int)Math.Round(Size.X));
                        motionAdjustment = 1.1f * Scale;

                        // The center uses integer division of width and height, so the rectangle
                        // (10,20,28,28) is centered at (24,34) and maps back to the same
                        // rectangle.
                        SetPosition(new Vector2(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2));
                    }

                    public float GetScaleAtSize(int size)
                    {
                        return size / 14.0f;
                    }
                }
            }
        }
    }
}
