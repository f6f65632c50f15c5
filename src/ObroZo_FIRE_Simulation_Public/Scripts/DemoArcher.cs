/*
 * Shows one archer's aiming error around a target, either as debug lines or as a ring-shaped mesh.
 * Settings come from the shared SimulationSettings instance at Start and again whenever
 * UpdateSettings is called. SetupCone must run before UpdateConeDimensions, because it creates the
 * mesh and the vertex array that the update overwrites in place.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Archer))]
public class DemoArcher : MonoBehaviour
{
    public Archer archer;

    public Transform target;
    public int resolutionDegrees = 3;

    private Mesh coneMesh;
    private GameObject cone;

    public Material coneMaterial;

    private Vector3[] vertices;
    private Vector2[] uv;
    private int[] triangles;

    void Awake()
    {
        archer = GetComponent<Archer>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        archer.ApplySettings(SimulationSettings.Instance.archerFormationSettings);
    }

    public void UpdateSettings()
    {
        archer.ApplySettings(SimulationSettings.Instance.archerFormationSettings);
    }
    
    public void TestCone()
    {
        // One line per whole degree, each kept on screen for an unlimited time.
        for (int i = 0; i < 360; i++) {
            (Vector3 origin, Vector3 dest) = archer.CalculateMaxErrorLine(target.position, i);
            Debug.DrawLine(origin, dest, Color.red, Mathf.Infinity);
        }
    }

    public void UpdateConeDimensions()
    {
        // resolutionDegrees must match the value used in SetupCone, or the step count will not fit
        // the existing vertex array.
        for (int i = 0; i * resolutionDegrees < 360; i++) {
            (Vector3 origin, Vector3 dest) = archer.CalculateMaxErrorLine(target.position, i*resolutionDegrees);
            vertices[i*2] = origin;
            vertices[i*2+1] = dest;
        }

        coneMesh.vertices = vertices;
    }

    public void SetupCone()
    {
        coneMesh = new Mesh();

        List<Vector3> vertex_ls = new List<Vector3>();
        List<Vector2> uv_ls = new List<Vector2>();
        List<int> triangle_ls = new List<int>();

        // Each step adds an origin vertex (uv y 0) and an end vertex (uv y 1), so with 3 degrees
        // there are 120 steps and 240 vertices. With 7 degrees the last step is 357, leaving the
        // seam to the closing triangles.
        for (int i = 0; i * resolutionDegrees < 360; i++) {
            (Vector3 origin, Vector3 dest) = archer.CalculateMaxErrorLine(target.position, i*resolutionDegrees);
            vertex_ls.Add(origin);
            vertex_ls.Add(dest);

            Vector2 uv = new Vector2(i*resolutionDegrees/360f, 0);
            uv_ls.Add(uv);
            uv_ls.Add(uv + Vector2.up);
            
            if (i > 0) {
                // Two triangles join the previous pair (origin 2i-2, end 2i-1) to the current pair
                // (origin 2i, end 2i+1).
                triangle_ls.Add(vertex_ls.Count - 2);
                triangle_ls.Add(vertex_ls.Count - 3);
                triangle_ls.Add(vertex_ls.Count - 4);

                triangle_ls.Add(vertex_ls.Count - 1);
                triangle_ls.Add(vertex_ls.Count - 3);
                triangle_ls.Add(vertex_ls.Count - 2);
            }
        }

        // join the two verticies
        triangle_ls.Add(0);
        // These close the ring between the last pair and the first pair (vertices 0 and 1).
        triangle_ls.Add(vertex_ls.Count - 1);
        triangle_ls.Add(vertex_ls.Count - 2);

        triangle_ls.Add(1);
        triangle_ls.Add(vertex_ls.Count - 1);
        triangle_ls.Add(0);
        
        vertices = vertex_ls.ToArray();
        uv = uv_ls.ToArray();
        triangles = triangle_ls.ToArray();

        coneMesh.vertices = vertices;
        coneMesh.uv = uv;
        coneMesh.triangles = triangles;

        cone = new GameObject("Error Cone", typeof(MeshFilter), typeof(MeshRenderer));

        cone.GetComponent<MeshFilter>().mesh = coneMesh;
        cone.GetComponent<MeshRenderer>().material = coneMaterial;
    }
}
