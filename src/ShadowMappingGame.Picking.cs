/*
 * Finds the aim point on the stage during a jump. UpdatePicking casts a vertical ray down through
 * every model's triangles and keeps the nearest hit as syojun_vec3. It also records that triangle
 * and the model's file name for DrawPickedTriangle, then projects the hit to screen space as
 * syojun_pos. GetPickingTriangles reads each model's vertex and index buffers once into
 * world-space triangles. It caches the result per slot and rebuilds it only when a different Model
 * object sits in that slot. RayIntersectsTriangle gives the hit distance for one triangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ShadowMapping
{
    public partial class ShadowMappingGame : Microsoft.Xna.Framework.Game
    {
        // The world-space triangles of each picking model, three corners each, read from its own
        // buffers once for each model loaded into the slot.
        Model[] pickingModels = new Model[ModelFilenames.Length];
        /// <summary>
        /// A flat array in which triangle k occupies entries 3k to 3k+2.
        /// </summary>
        Vector3[][] pickingTriangles = new Vector3[ModelFilenames.Length][];

        /// <summary>
        /// In a jump, finds the point of the stage under the aim point model_pos + syojun_vec3_base,
        /// which the air shot flies to, and puts the reticle on it.
        /// </summary>
        void UpdatePicking(GameTime gameTime)
        {
            // On the ground nothing is recomputed, so syojun_vec3 and syojun_pos keep their last
            // values.
            if (jump_fg == 0)
            {
                return;
            }

            Vector3 aim = model_pos + syojun_vec3_base;
            // The ray starts 10000 above the aim point and points straight down, so the nearest
            // hit is the highest surface below that start.
            Ray ray = new Ray(new Vector3(aim.X, aim.Y + 10000.0f, aim.Z), Vector3.Down);
            float closest = float.MaxValue;

            // Off the stage the target is the aim point at the enemies' ground height.
            syojun_vec3 = new Vector3(aim.X, -29.0f, aim.Z);
            // Null tells DrawPickedTriangle that no triangle was hit.
            pickedModelName = null;

            for (int i = 0; i < models.Length; i++)
            {
                Vector3[] triangles = GetPickingTriangles(i);
                for (int t = 0; t < triangles.Length; t += 3)
                {
                    // A null distance compares false, so misses are skipped. The strict comparison
                    // keeps the first of several equally near hits.
                    float? distance = RayIntersectsTriangle(ray, triangles[t], triangles[t + 1], triangles[t + 2]);
                    if (distance < closest)
                    {
                        closest = distance.Value;
                        // Example: an aim point at Y = 0 hitting a floor at Y = -29 gives a
                        // distance of 10029 and a point back at Y = -29.
                        syojun_vec3 = ray.Position + ray.Direction * closest;
                        pickedTriangle[0].Position = triangles[t];
                        pickedTriangle[1].Position = triangles[t + 1];
                        pickedTriangle[2].Position = triangles[t + 2];
                        pickedModelName = ModelFilenames[i];
                    }
                }
            }

            // Copies the camera so that DrawPickedTriangle draws with the same view used here.
            viewMatrix = view;
            // The point is already in world space, so the world matrix is the identity; only the X
            // and Y pixel coordinates are kept.
            Vector3 screen = GraphicsDevice.Viewport.Project(syojun_vec3, projectionMatrix, viewMatrix, Matrix.Identity);
            syojun_pos = new Vector2(screen.X, screen.Y);
        }

        Vector3[] GetPickingTriangles(int i)
        {
            // Compares references: a slot is rebuilt on first use, since pickingModels starts with
            // nulls, and whenever a new model is put in it.
            if (pickingModels[i] != models[i])
            {
                pickingModels[i] = models[i];
                // Also refreshes the slot's shared bone-transform array as a side effect.
                modelAbsoluteBoneTransforms[i] = new Matrix[models[i].Bones.Count];
                models[i].CopyAbsoluteBoneTransformsTo(modelAbsoluteBoneTransforms[i]);

                int count = 0;
                foreach (ModelMesh mesh in models[i].Meshes)
                {
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        count += part.PrimitiveCount * 3;
                    }
                }

                Vector3[] triangles = new Vector3[count];
                int n = 0;
                foreach (ModelMesh mesh in models[i].Meshes)
                {
                    // The model's world transform at the moment of caching is baked into the
                    // triangles; only a different model in the slot rebuilds them.
                    Matrix transform = modelAbsoluteBoneTransforms[i][mesh.ParentBone.Index] * modelWorldTransforms[i];
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        Vector3[] positions = new Vector3[part.NumVertices];
                        // Reads 12 bytes per vertex at the vertex stride, so position must be the
                        // first element of the vertex.
                        part.VertexBuffer.GetData(part.VertexOffset * part.VertexBuffer.VertexDeclaration.VertexStride,
                            positions, 0, part.NumVertices, part.VertexBuffer.VertexDeclaration.VertexStride);

                        int[] indices = new int[part.PrimitiveCount * 3];
                        // The byte offset of the first index is StartIndex times 2 for 16-bit
                        // indices and times 4 for 32-bit ones.
                        if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                        {
                            ushort[] shortIndices = new ushort[indices.Length];
                            part.IndexBuffer.GetData(part.StartIndex * 2, shortIndices, 0, shortIndices.Length);
                            Array.Copy(shortIndices, indices, indices.Length);
                        }
                        else
                        {
                            part.IndexBuffer.GetData(part.StartIndex * 4, indices, 0, indices.Length);
                        }

                        foreach (int index in indices)
                        {
                            // The indices count from VertexOffset, the same place the positions
                            // array starts.
                            triangles[n++] = Vector3.Transform(positions[index], transform);
                        }
                    }
                }
                pickingTriangles[i] = triangles;
            }
            return pickingTriangles[i];
        }

        /// <summary>
        /// The distance along the ray to where it meets the triangle, or null where it passes by.
        /// </summary>
        static float? RayIntersectsTriangle(Ray ray, Vector3 vertex1, Vector3 vertex2, Vector3 vertex3)
        {
            Vector3 edge1 = vertex2 - vertex1;
            Vector3 edge2 = vertex3 - vertex1;
            Vector3 directionCrossEdge2 = Vector3.Cross(ray.Direction, edge2);
            float determinant = Vector3.Dot(edge1, directionCrossEdge2);
            // A determinant near zero means the ray runs parallel to the triangle's plane; walls,
            // seen edge-on by the vertical ray, land here.
            if (Math.Abs(determinant) < 1e-6f)
            {
                return null;
            }

            float inverseDeterminant = 1.0f / determinant;
            Vector3 distanceVector = ray.Position - vertex1;
            // Weight of vertex2 in the hit point; outside 0 to 1 the ray misses.
            float u = Vector3.Dot(distanceVector, directionCrossEdge2) * inverseDeterminant;
            if (u < 0 || u > 1)
            {
                return null;
            }

            Vector3 distanceCrossEdge1 = Vector3.Cross(distanceVector, edge1);
            float v = Vector3.Dot(ray.Direction, distanceCrossEdge1) * inverseDeterminant;
            // Here v is the weight of vertex3; a sum above 1 lies past the edge from vertex2 to
            // vertex3.
            if (v < 0 || u + v > 1)
            {
                return null;
            }

            // Measured in multiples of the direction's length, which is world units for the
            // unit-length Vector3.Down.
            float distance = Vector3.Dot(edge2, distanceCrossEdge1) * inverseDeterminant;
            // Hits behind the ray's start are not counted.
            if (distance < 0)
            {
                return null;
            }
            return distance;
        }
    }
}
