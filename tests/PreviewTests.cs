/*
 * Checks the preview meshes an ImageTrackable can show, a flat quad or a cylinder, each kept as a
 * hidden child of the trackable. A preview is reused when the same kind is shown again and
 * replaced when the kind changes. The second test reads the cylinder mesh back vertex by vertex to
 * check its geometry.
 */
using Belledex;
using UnityEngine;
using Xunit;

namespace Belledex.Tests
{
    public class PreviewTests
    {
        [Fact]
        public void PreviewsAreShownReusedSwitchedAndHidden()
        {
            using var stage = new Stage();
            GameObject trackableObject = stage.Add("poster");
            trackableObject.transform.position = new Vector3(1, 2, 3);
            ImageTrackable trackable = trackableObject.AddComponent<ImageTrackable>();
            var image = new Texture2D(200, 100);

            // A height of 10 for a 200x100 image gives a 20x10 quad, with the width following the
            // 2:1 aspect of the image.
            trackable.ShowImagePreview(image, 10);
            TargetPreviewRenderer flat = trackable.GetComponentsInChildren<TargetPreviewRenderer>()[0];
            Assert.Equal(HideFlags.HideAndDontSave, flat.gameObject.hideFlags);
            Assert.Equal(new Vector3(1, 2, 3), flat.transform.position);
            Vector3[] quad = flat.GetComponent<MeshFilter>().mesh.vertices;
            Assert.Equal((20f, 10f), (quad[3].x - quad[0].x, quad[3].y - quad[0].y));
            Assert.Same(image, flat.GetComponent<MeshRenderer>().material.mainTexture);

            // The same kind with a different height keeps the same renderer object.
            trackable.ShowImagePreview(image, 12);
            Assert.Same(flat, trackable.GetComponentsInChildren<TargetPreviewRenderer>()[0]);

            trackable.ShowCylinderPreview(image, 10, 6, 6);
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null on the
            // reference would not detect.
            Assert.True(flat == null);
            var cylinder = Assert.IsType<TargetCylinderPreviewRenderer>(Assert.Single(trackable.GetComponentsInChildren<TargetPreviewRenderer>()));
            trackable.ShowCylinderPreview(image, 10, 6, 4);
            Assert.Same(cylinder, trackable.GetComponentsInChildren<TargetPreviewRenderer>()[0]);

            trackable.ShowImagePreview(image, 10);
            Assert.True(cylinder == null);
            Assert.IsNotType<TargetCylinderPreviewRenderer>(Assert.Single(trackable.GetComponentsInChildren<TargetPreviewRenderer>()));

            // Hiding removes the child and clears Preview. Showing again creates a new preview.
            trackable.HidePreview();
            Assert.Empty(trackable.GetComponentsInChildren<TargetPreviewRenderer>());
            Assert.Null(trackable.Preview);
            trackable.ShowImagePreview(image, 10);
            Assert.Single(trackable.GetComponentsInChildren<TargetPreviewRenderer>());
        }

        [Fact]
        public void TheCylinderMeshHasTheHeightAndTheCircumferencesOfBaseAndTop()
        {
            using var stage = new Stage();
            ImageTrackable trackable = stage.Add("can").AddComponent<ImageTrackable>();
            trackable.ShowCylinderPreview(new Texture2D(4, 4), 12, 2 * Mathf.PI * 3, 2 * Mathf.PI * 2);
            Mesh mesh = trackable.GetComponentsInChildren<TargetCylinderPreviewRenderer>()[0].GetComponent<MeshFilter>().mesh;

            Vector3[] vertices = mesh.vertices;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 v = vertices[i];
                bool top = i % 2 == 1;
                Assert.Equal(top ? 6f : -6f, v.y, 4);
                Assert.Equal(top ? 2f : 3f, (float)System.Math.Sqrt(v.x * v.x + v.z * v.z), 4);
                // With n = vertices/2 columns, column i/2 gets u = column/(n-1), so the first
                // column has u 0 and the last has u 1.
                Assert.Equal((float)(i / 2) / (vertices.Length / 2 - 1), mesh.uv[i].x, 4);
            }
            // One triangle per vertex beyond the first two, as in a strip along the columns.
            Assert.Equal(vertices.Length - 2, mesh.triangles.Length / 3);
            // The first and last base vertices share z, consistent with the last column repeating
            // the first so that u can reach 1 at the seam.
            Assert.Equal(vertices[0].z, vertices[vertices.Length - 2].z, 4);
        }
    }
}
