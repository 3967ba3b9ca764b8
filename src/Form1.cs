/*
 * Runs a soft-body physics world and draws it on a panel. Form1 owns the World, the platforms in
 * staticBodies and the Polygons in ballList, and each body is linked to its Polygon through
 * ObjectTag. Each Refresh call steps the world, writes every body's point masses into its Polygon
 * as panel pixels, drops bodies with no visible point and invalidates the panel. MyPanel then
 * paints by reading those lists back through its parent Form1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JelloPhysics;
using Microsoft.Xna.Framework;

using PointF = System.Drawing.PointF;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;

namespace WinFormDemo
{
    class MyPanel : Panel
    {
        public MyPanel()
        {
            // With these styles and the empty OnPaintBackground the panel gets no separate erase
            // step; OnPaint covers its whole area itself.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Ignore it completely... Maybe you can blã blã blã performance or somesuch.
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Drawing goes to an off-screen bitmap the panel's size and reaches the screen in one
            // DrawImage call; bitmap and Graphics are disposed after each paint.
            var image = new Bitmap(Width, Height);
            var graphics = Graphics.FromImage(image);
            graphics.Clear(Color.White);
            

            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Body data lives on the parent form; under any other parent only the white background
            // is drawn.
            Form1 f1 = this.Parent as Form1;
            if (f1 != null)
            {
                OnPaint(graphics, f1.staticBodies, f1.ballList);
            }

            e.Graphics.DrawImage(image, 0, 0);
            graphics.Dispose();
            image.Dispose();
        }

        /// <summary>
        /// Refresh puts every body's Polygon into ballList, platforms included, so the loops sort
        /// by point count: exactly four draws as a platform, more than four as a ball.
        /// </summary>
        private void OnPaint(System.Drawing.Graphics graphics, List<Body> barBody, List<Polygon> ballList)
        {

            foreach (var body in barBody)
            {
                Polygon polygon = body.ObjectTag as Polygon;
                if (polygon == null)
                {
                    continue;
                }

                List<CPoint> pointList = polygon.Points;
                if (pointList.Count != 4)
                {
                    continue;
                }

                Pen pen = new Pen(polygon.Stroke, polygon.StrokeThickness);
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                Point[] pointArray = new Point[pointList.Count];
                for (int i = 0; i < pointList.Count; ++i )
                {
                    pointArray[i] = new Point((int)pointList[i].X, (int)pointList[i].Y);
                }

                path.AddPolygon(pointArray);

                graphics.DrawPath(pen, path);
                // The fill goes on after the outline and covers its inner half; Refresh gives
                // fills an alpha of 50, so the outline still shows.
                graphics.FillPath(polygon.Fill, path);
                pen.Dispose();
                path.Dispose();
            }

            foreach (Polygon polygon in ballList)
            {
                List<CPoint> pointList = polygon.Points;
                // Four or fewer points means a platform's Polygon, already drawn by the first
                // loop.
                if (pointList.Count <= 4)
                {
                    continue;
                }

                Pen pen = new Pen(polygon.Stroke, polygon.StrokeThickness);
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                Point[] pointArray = new Point[pointList.Count];
                for (int i = 0; i < pointList.Count; ++i)
                {
                    pointArray[i] = new Point((int)pointList[i].X, (int)pointList[i].Y);
                }

                path.AddPolygon(pointArray);

                graphics.DrawPath(pen, path);
                graphics.FillPath(polygon.Fill, path);
                pen.Dispose();
                path.Dispose();
            }
        }
    }

    public class Form1 : Form
    {
        private IContainer components = null;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        MyPanel LayoutRoot;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.LayoutRoot = new WinFormDemo.MyPanel();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(949, 12);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Reset";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(949, 50);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "Add Ball";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // LayoutRoot
            // 
            this.LayoutRoot.Location = new System.Drawing.Point(12, 16);
            this.LayoutRoot.Name = "LayoutRoot";
            this.LayoutRoot.Size = new System.Drawing.Size(931, 622);
            this.LayoutRoot.TabIndex = 2;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1031, 650);
            this.Controls.Add(this.LayoutRoot);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Drawing.Brush borderBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
        private Random rand = new Random();
        /// <summary>
        /// Platforms currently in the world; an empty list makes the next Refresh build a fresh
        /// set.
        /// </summary>
        public List<Body> staticBodies = new List<Body>();
        public World world = new World();
        public List<Polygon> ballList = new List<Polygon>();

        public Form1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            CreatePlatforms();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            DropBalloon();
        }


        /// <summary>
        /// Swaps the platforms for ten new ones: old bodies leave the world and their Polygons
        /// leave ballList; new bodies get freshly coloured Polygons on the next Refresh.
        /// </summary>
        private void CreatePlatforms()
        {
            foreach (var body in staticBodies)
            {
                world.removeBody(body);
                ballList.Remove(body.ObjectTag as Polygon);
            }

            staticBodies.Clear();

            // Sizes follow the panel height; with a height of 622, p_width is 62.2 and p_depth
            // 31.1, giving x in [-31.1, 31.1) and y in [-36.1, 10.55).
            double p_width = LayoutRoot.Height / 10.0;
            double p_depth = p_width / 2;

            for (int i = 0; i < 10; ++i)
            { // Create various platforms of the above size to bounce off of
                // Each platform is a box 2 units tall with a random half-width from 3 up to 13.
                float xrad = (float)(rand.NextDouble() * 10 + 3);
                ClosedShape rect = new ClosedShape();
                rect.begin();
                rect.addVertex(new Vector2(-xrad, -1));
                rect.addVertex(new Vector2(-xrad, 1));
                rect.addVertex(new Vector2(xrad, 1));
                rect.addVertex(new Vector2(xrad, -1));
                rect.finish();
                Body rectBody = new Body(world, rect, float.PositiveInfinity,
                  new Vector2(
                  (float)(rand.NextDouble() * p_width - p_depth),
                  (float)(rand.NextDouble() * p_width * 0.75 - p_depth - 5)),
                  (float)(rand.NextDouble() * Math.PI / 8 - Math.PI / 16),
                  Vector2.One, false);
                staticBodies.Add(rectBody);
            }
        }

        // DropBalloon - create a new jello blob that falls with gravity
        private void DropBalloon() {
            // Builds a unit circle sampled every π/10 radians; x = sin t and y = cos t start at
            // the top and run clockwise.
            ClosedShape circle = new ClosedShape();
            circle.begin();
            for (double t = 0; t < 2 * Math.PI; t += Math.PI / 10) {
                circle.addVertex(new Vector2((float)Math.Sin(t), (float)Math.Cos(t)));
            }
            circle.finish();
            // With a panel height of 622, p_width is 12.44, so a blob starts at x in [-6.22, 6.22)
            // and y = 20, scaled by 1 to 3.
            double p_width = LayoutRoot.Height / 50.0;
            float zoomSize = (float)(1 + 2 * rand.NextDouble());

            // Mass 1 per point, gas pressure 40, shape and edge springs 100 and 10, then a
            // whole-degree angle from 0 to 359.
            FallingBody c = new FallingBody(world, circle, 1.0f, 40.0f, 100f, 10f, 100, 10,
              new Vector2((float)(rand.NextDouble()*p_width - p_width/2), 20),
              MathHelper.ToRadians(new Random().Next(360)), new Vector2(zoomSize));
            // Add a bunch of internal springs between separated vertices
            int c_len = circle.Vertices.Count;
            // Each vertex is tied to the one four steps ahead, wrapping by the modulo; with 20
            // vertices, vertex 18 links to 2, so the ring closes.
            for (int i = 0; i < c_len; ++i)
                c.addInternalSpring(i, (i+4) % c_len, 400.0f, 12.0f);
        }

        public void Refresh()
        {
            double width = LayoutRoot.Width;
            double height = LayoutRoot.Height;
            if (width <= 0 || height <= 0)
            {
                LayoutRoot.Invalidate();
                return;
            }

            // Platforms are built on the first call that sees a real panel size, since their
            // placement depends on its height.
            if (staticBodies.Count == 0)
            {
                CreatePlatforms();
            }

            // Six steps of 0.009 advance the simulation by 0.054 time units per call.
            for (int i = 0; i < 6; ++i)
            { // update a few times per frame to increase stability
                world.update(0.009f);
            }

            List<Body> dropBodyList = new List<Body>();

            foreach (Body body in world)
            {
                Polygon polygon = body.ObjectTag as Polygon;
                // First sight of a body: it gets a Polygon with a random translucent fill, alpha
                // 50 and each colour channel 0 to 254, and that Polygon joins ballList.
                if (polygon == null)
                {
                    polygon = new Polygon();
                    polygon.Fill = new System.Drawing.SolidBrush(Color.FromArgb(50, rand.Next(255), rand.Next(255), rand.Next(255)));
                    polygon.StrokeThickness = 4.0f;
                    polygon.Stroke = borderBrush;

                    ballList.Add(polygon);
                    body.ObjectTag = polygon;
                }

                List<CPoint> pointList = new List<CPoint>();
                bool insidePanel = false;
                // One scale for both axes, height/50 pixels per unit, keeps shapes undistorted and
                // shows 25 units above and below centre; Y is flipped. E.g. height 622, width 931:
                // point (10, 5) maps to (589.9, 248.8).
                double xscale = height / 50.0;

                foreach (PointMass point in body)
                { // for each point in each shape, map the point to screen coordinates
                    double xs = width / 2.0 + point.Position.X * xscale;
                    double ys = height / 2.0 - point.Position.Y * xscale;
                    if (ys >= 0 && ys < height && xs >= 0 && xs < width)
                    {
                        // A body is kept while at least one point is visible.
                        insidePanel = true;
                    }
                    pointList.Add(new CPoint(xs, ys));
                }

                polygon.Points = pointList;
                if (!insidePanel)
                {
                    // too far gone; nuke it. However, if we remove it
                    // too early we can destabilize the simulation,
                    // which causes Bad Stuff.
                    dropBodyList.Add(body);
                }
            }

            // Removal waits until enumeration of the world has finished, so the world isn't
            // changed while being iterated; dropping the Polygon from ballList stops it being
            // painted.
            foreach (Body body in dropBodyList)
            {
                world.removeBody(body);
                ballList.Remove(body.ObjectTag as Polygon);
            }

            LayoutRoot.Invalidate();
        }
    }
}
