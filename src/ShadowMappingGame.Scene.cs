using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ShadowMapping
{
    public partial class ShadowMappingGame : Microsoft.Xna.Framework.Game
    {
        // Draws the shadow casters into the shadow map. BasicEffect's fog, set to reach full strength
        // at the far end of the light's box, turns each black pixel into the depth the light sees.
        BasicEffect shadowEffect;

        /// <summary>
        /// The light's view and orthographic projection: it looks along -lightDir and its box just
        /// holds the corners of what the camera sees.
        /// </summary>
        Matrix CreateLightViewProjectionMatrix()
        {
            Matrix lightRotation = Matrix.CreateLookAt(Vector3.Zero, -lightDir, Vector3.Up);

            Vector3[] frustumCorners = cameraFrustum.GetCorners();
            for (int i = 0; i < frustumCorners.Length; i++)
            {
                frustumCorners[i] = Vector3.Transform(frustumCorners[i], lightRotation);
            }

            BoundingBox lightBox = BoundingBox.CreateFromPoints(frustumCorners);
            Vector3 boxSize = lightBox.Max - lightBox.Min;

            // The light sits at the centre of the box's face nearest to it, in world space.
            Vector3 lightPosition = lightBox.Min + boxSize * 0.5f;
            lightPosition.Z = lightBox.Max.Z;
            lightPosition = Vector3.Transform(lightPosition, Matrix.Invert(lightRotation));

            Matrix lightView = Matrix.CreateLookAt(lightPosition, lightPosition - lightDir, Vector3.Up);
            Matrix lightProjection = Matrix.CreateOrthographic(boxSize.X, boxSize.Y, 0, boxSize.Z);

            return lightView * lightProjection;
        }

        /// <summary>
        /// Renders the depth of the shadow casters, as the light sees them, into shadowRenderTarget.
        /// </summary>
        void CreateShadowMap()
        {
            if (shadowEffect == null)
            {
                shadowEffect = new BasicEffect(GraphicsDevice);
                shadowEffect.DiffuseColor = Vector3.Zero;
                shadowEffect.FogEnabled = true;
                shadowEffect.FogColor = Vector3.One;
                // With the projection folded into View, the fog distance is the depth from 0 to 1.
                shadowEffect.FogStart = 0;
                shadowEffect.FogEnd = -1;
            }
            shadowEffect.View = lightViewProjection;

            GraphicsDevice.SetRenderTarget(shadowRenderTarget);
            GraphicsDevice.Clear(Color.White);
            DrawScene(true);
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Clears the scene and draws the 3D world with the camera, lit from lightDir. The bloom
        /// takes the picture from here on and puts it on the screen with its glow.
        /// </summary>
        void DrawWithShadowMap()
        {
            bloom.BeginDraw();
            GraphicsDevice.Clear(Color.Black);
            DrawScene(false);
        }

        /// <summary>
        /// Everything the update code moves that the rest of Draw does not draw: the stage, the
        /// land fighter and its rotor, shots, enemies, enemy shots, shield units and gates.
        /// </summary>
        void DrawScene(bool createShadowMap)
        {
            DrawSceneModel(gridModel, Matrix.Identity, createShadowMap);
            DrawSceneModel(boxModel, Matrix.Identity, createShadowMap);

            if (ziki_show)
            {
                DrawSceneModel(test_model, Matrix.CreateRotationX(model_X_rot) * Matrix.CreateRotationZ(model_Z_rot)
                    * Matrix.CreateRotationY(model_Y_rot) * Matrix.CreateTranslation(model_pos), createShadowMap);
                DrawSceneModel(testModel, Matrix.CreateRotationY(ziki_hane_rot) * Matrix.CreateTranslation(ziki_hane_pos), createShadowMap);
            }

            for (int i = 0; i < tama_show.Length; i++)
            {
                if (tama_show[i])
                {
                    DrawSceneModel(tama_ground_type[i] ? ground_shot : zidan,
                        Matrix.CreateRotationY(tama_rot[i]) * Matrix.CreateTranslation(tama_pos[i]), createShadowMap);
                }
            }

            for (int i = 0; i < teki_show.Length; i++)
            {
                if (teki_show[i])
                {
                    // The armoured types turn their armour round instead of facing their way.
                    float rot = (teki_no[i] == 4 || teki_no[i] == 7) ? teki_rotate[i] : teki_Y_rot[i];
                    DrawSceneModel(teki_model[teki_modelno[i]], Matrix.CreateRotationY(rot) * Matrix.CreateTranslation(teki_pos[i]), createShadowMap);
                }
            }

            for (int i = 0; i < teki_tama_show.Length; i++)
            {
                if (teki_tama_show[i])
                {
                    DrawSceneModel(teki_tama, Matrix.CreateRotationY(teki_tama_rotate) * Matrix.CreateTranslation(teki_tama_pos[i]), createShadowMap);
                }
            }

            for (int i = 0; i < sgu_show.Length; i++)
            {
                if (sgu_show[i])
                {
                    DrawSceneModel(sg_unit, Matrix.CreateTranslation(sgu_pos[i]), createShadowMap);
                }
            }

            for (int i = 0; i < gate_pos.Length; i++)
            {
                if (gate_pos[i] != Vector3.Zero)
                {
                    DrawSceneModel(gate_sky, Matrix.CreateRotationY(gate_rot[i]) * Matrix.CreateTranslation(gate_pos[i]), createShadowMap);
                }
            }
        }

        void DrawSceneModel(Model model, Matrix world, bool createShadowMap)
        {
            if (!createShadowMap)
            {
                DrawFade(model, world);
                return;
            }

            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                shadowEffect.World = transforms[mesh.ParentBone.Index] * world;
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    GraphicsDevice.SetVertexBuffer(part.VertexBuffer, part.VertexOffset);
                    GraphicsDevice.Indices = part.IndexBuffer;
                    shadowEffect.CurrentTechnique.Passes[0].Apply();
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Draws a model at world with its own effects, the camera and the light, in whatever blend
        /// state the caller set.
        /// </summary>
        void DrawFade(Model model, Matrix world)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.LightingEnabled = true;
                    effect.AmbientLightColor = new Vector3(0.4f);
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.DiffuseColor = Vector3.One;
                    effect.DirectionalLight0.Direction = -lightDir;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// The debug view: the triangle UpdatePicking found, as magenta lines.
        /// </summary>
        void DrawPickedTriangle()
        {
            if (pickedModelName != null)
            {
                GraphicsDevice.RasterizerState = WireFrame;
                GraphicsDevice.DepthStencilState = DepthStencilState.None;

                lineEffect.World = Matrix.Identity;
                lineEffect.View = viewMatrix;
                lineEffect.Projection = projectionMatrix;
                lineEffect.CurrentTechnique.Passes[0].Apply();
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, pickedTriangle, 0, 1);

                GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            }
        }
    }
}
