/*
 * Builds a 3D weapon preview for the UI. It instantiates a prefab or weapon under a chain of mount
 * transforms, moves each renderer onto a cached copy of its material, sharpens textures, adds an
 * outline child per mesh, and then scales and centres the result inside a target box.
 * MountInstanceOfPrefab, MountInstanceOfWeapon and MountBlueprintOfWeapon are the entry points.
 * Each resets the mount transforms, calls Mount or MountBlueprint to spawn and dress the object,
 * then calls CenterIcon before AdjustIcon, so offsets land on top of the fitted pose. Material
 * copies live in one static dictionary shared by every instance of the component.
 */
using System.Collections.Generic;
using UnityEngine;
using VacuumShaders.TheAmazingWireframeShader;

public class WeaponUIMount : MonoBehaviour
{
    /// <summary>
    /// Transform whose position, rotation and scale are rewritten by CenterIcon and AdjustIcon. Its
    /// parent is moved to the target box centre, so mount must have a parent.
    /// </summary>
    public Transform mount;
    public Transform primaryMount;
    public Transform secondaryMount;
    /// <summary>
    /// Target box in this object's local space that the icon is fitted into. Its size sets the
    /// scale and its centre becomes the mount parent's local position.
    /// </summary>
    public Bounds iconBounds;
    public Material outlineMaterial;
    public Material blueprintMaterial;

    /// <summary>
    /// Set only by the Weapon entry points. When it is non-null, clearing goes through the weapon's
    /// own teardown instead of destroying icon directly.
    /// </summary>
    private Weapon weapon;
    private GameObject icon;
    /// <summary>
    /// Static, so the first instance to wake copies its own outlineMaterial and every later
    /// instance reuses that copy. It acts only as the dictionary key for the depth-scaled outline
    /// variant.
    /// </summary>
    private static Material outlineMaterialDepthScale;

    /// <summary>
    /// Maps a source material to its runtime copy, so each source is copied once and all renderers
    /// using it share one copy. It is static and only ever added to here, so an edit to a copy
    /// (depth scale, grey, render queue) is seen by every mount using it.
    /// </summary>
    static Dictionary<Material, Material> materialInstances = new Dictionary<Material, Material>();

    void Awake()
    {
        if (outlineMaterialDepthScale == null)
        {
            outlineMaterialDepthScale = new Material(outlineMaterial);
        }
    }

    public GameObject GetIcon()
    {
        return icon;
    }

    private bool HasMountedObject()
    {
        return icon != null || weapon != null;
    }

    /// <summary>
    /// Spawns prefab under parent, gives every mesh under parent a wireframe mesh and
    /// blueprintMaterial, then runs the same material and outline pass as Mount. Outline ordering
    /// goes through a SortingOrder component. Returns the new icon.
    /// </summary>
    GameObject MountBlueprint(GameObject prefab, Transform parent)
    {
        // Clearing first keeps the previous icon's meshes and outline children out of the new
        // material pass.
        if (icon != null)
        {
            ClearWeaponMount();
        }
        // Resetting the mount chain before Instantiate makes the icon spawn at an unscaled,
        // unrotated pose. CenterIcon later recomputes all of these values.
        mount.parent.localPosition = Vector3.zero;
        mount.localPosition = Vector3.zero;
        mount.localRotation = Quaternion.identity;
        mount.localScale = Vector3.one;
        icon = GameObject.Instantiate(prefab, mount.position, mount.rotation) as GameObject;
        icon.transform.parent = parent;
        icon.SetActive(true);
        icon.SetLayerRecursively(parent.gameObject.layer);

        if (blueprintMaterial != null)
        {
            // The search covers everything under parent, not just the icon, so any other mesh
            // under parent is converted too.
            MeshFilter[] filters = parent.GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < filters.Length; i++)
            {
                // GenerateQuads from the wireframe shader library returns a new mesh, which
                // replaces the filter's mesh.
                filters[i].mesh = WireframeGenerator.GenerateQuads(filters[i].mesh, 1f, 1f, 1f);
                var rend = filters[i].GetComponent<Renderer>();
                if (rend != null)
                {
                    rend.sharedMaterial = blueprintMaterial;
                    // Because sharedMaterial is blueprintMaterial itself here, the queue and depth
                    // scale are written to that asset. The outline pass below then moves the
                    // renderer onto a cached copy of it, with queue 3000.
                    rend.sharedMaterial.renderQueue = 3001;
                    if (rend.sharedMaterial.HasProperty("_DepthScale"))
                        rend.sharedMaterial.SetFloat("_DepthScale", 0.59f);
                }
            }
        }

        if (outlineMaterial != null)
        {
            // Becomes true at the first renderer whose material has _DepthScale and stays true for
            // the rest of the loop. Outlines for meshes visited before that one use the plain
            // outline copy, and later ones use the depth-scaled copy.
            bool usesDepthScale = false;
            // The array is taken before any outline children are added, so the new outline meshes
            // are never processed themselves.
            MeshFilter[] filters = parent.GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < filters.Length; i++)
            {
                Renderer weaponRenderer = filters[i].GetComponent<Renderer>();

                if (weaponRenderer != null)
                {
                    // A negative bias makes sampling pick sharper mip levels. The bias is set on
                    // the texture asset, so it affects every material using that texture.
                    int mipBias = -2;
                    Material weaponMaterialInstance = weaponRenderer.sharedMaterial;
                    // The first time a source material is seen, a copy is created and cached.
                    // Later sightings, from this mount or any other, reuse that copy.
                    if (materialInstances.ContainsKey(weaponRenderer.sharedMaterial))
                    {
                        weaponMaterialInstance = materialInstances[weaponRenderer.sharedMaterial];
                    }
                    else
                    {
                        weaponMaterialInstance = new Material(weaponRenderer.sharedMaterial);
                        materialInstances[weaponRenderer.sharedMaterial] = weaponMaterialInstance;
                    }
                    weaponRenderer.sharedMaterial = weaponMaterialInstance;
                    if (weaponMaterialInstance.HasProperty("_DepthScale"))
                    {
                        usesDepthScale = true;
                        weaponMaterialInstance.SetFloat("_DepthScale", 0.6f);
                    }

                    if (weaponMaterialInstance.HasProperty("_MainTex"))
                    {
                        Texture tex = weaponMaterialInstance.GetTexture("_MainTex");
                        if (tex != null)
                        {
                            tex.mipMapBias = mipBias;
                        }
                    }

                    if (weaponMaterialInstance.HasProperty("_PatternTex"))
                    {
                        Texture tex = weaponMaterialInstance.GetTexture("_PatternTex");
                        if (tex != null)
                        {
                            tex.mipMapBias = mipBias;
                        }
                    }

                    if (weaponMaterialInstance.HasProperty("_DecalTex"))
                    {
                        Texture tex = weaponMaterialInstance.GetTexture("_DecalTex");
                        if (tex != null)
                        {
                            tex.mipMapBias = mipBias;
                        }
                    }

                    weaponMaterialInstance.renderQueue = 3000;
                }

                // Meshes tagged NoOutline keep their material changes but get no outline child.
                if (filters[i].gameObject.tag != "NoOutline")
                {
                    // The child has an identity local transform, so the outline mesh overlays the
                    // source mesh exactly and moves with it.
                    GameObject tmpWeapon = new GameObject(filters[i].gameObject.name + "Outline")
                    {
                        layer = filters[i].gameObject.layer,
                        transform =
                        {
                            parent = filters[i].transform,
                            localPosition = Vector3.zero,
                            localRotation = Quaternion.identity,
                            localScale = Vector3.one,
                        }
                    };
                    var AdvFilter = tmpWeapon.AddComponent<MeshFilter>();

                    // ProxyMesh supplies a prepared mesh. Without it, the source mesh is used,
                    // NormalSolver recomputes its normals at runtime, and a warning is logged.
                    ProxyMesh mesh = (filters[i].GetComponent<ProxyMesh>());
                    if (mesh != null)
                    {
                        AdvFilter.mesh = mesh.mesh;
                    }
                    else
                    {
                        Debug.LogWarning("smooth mesh not cached " + filters[i].gameObject.name, filters[i].gameObject);
                        AdvFilter.mesh = filters[i].sharedMesh;
                        NormalSolver.RecalculateNormals(AdvFilter.mesh, 180);
                    }

                    MeshRenderer renderer = tmpWeapon.AddComponent<MeshRenderer>();
                    Material instancedMaterial = outlineMaterial;
                    // Picks the cached copy of the depth-scaled or the plain outline material,
                    // creating and caching it on first use.
                    if (usesDepthScale)
                    {
                        if (materialInstances.ContainsKey(outlineMaterialDepthScale))
                        {
                            instancedMaterial = materialInstances[outlineMaterialDepthScale];
                        }
                        else
                        {
                            instancedMaterial = new Material(outlineMaterialDepthScale);
                            materialInstances[outlineMaterialDepthScale] = instancedMaterial;
                        }
                    }
                    else if (materialInstances.ContainsKey(outlineMaterial))
                    {
                        instancedMaterial = materialInstances[outlineMaterial];
                    }
                    else
                    {
                        instancedMaterial = new Material(outlineMaterial);
                        materialInstances[outlineMaterial] = instancedMaterial;
                    }
                    renderer.sharedMaterial = outlineMaterial;
                    outlineMaterial.renderQueue = 3000;

                    if (outlineMaterial.HasProperty("_DepthScale") && usesDepthScale)
                    {
                        outlineMaterial.SetFloat("_DepthScale", 0.8f);
                    }
                    // The outline gets sorting order -1 and is asked to apply it, and then it is
                    // handed the outline's renderer.
                    SortingOrder sortingOrder = tmpWeapon.AddComponent<SortingOrder>();
                    sortingOrder.sortingOrder = -1;
                    sortingOrder.SetRenderOrder();
                    sortingOrder.Renderer = sortingOrder.GetComponent<Renderer>();
                }
            }
        }
        return icon;
    }

    /// <summary>
    /// Runs the same spawn, material and outline pass as MountBlueprint, but without the wireframe
    /// step. It can grey renderers out, and it places each outline one sorting order below the
    /// lowest seen so far. Returns the new icon.
    /// </summary>
    GameObject Mount(GameObject prefab, Transform parent, bool greyScale = false)
    {
        if (icon != null)
        {
            ClearWeaponMount();
        }
        mount.parent.localPosition = Vector3.zero;
        mount.localPosition = Vector3.zero;
        mount.localRotation = Quaternion.identity;
        mount.localScale = Vector3.one;
        icon = GameObject.Instantiate(prefab, mount.position, mount.rotation) as GameObject;
        icon.transform.SetParent(parent);
        icon.SetActive(true);
        icon.SetLayerRecursively(parent.gameObject.layer);
        if (outlineMaterial != null)
        {
            bool usesDepthScale = false;
            // Starts at 0 and keeps the running minimum over renderers visited so far, so outline
            // orders are at most -1. For example, renderers at 2 then -3 give outlines at -1 then
            // -4.
            int minimumSortingOrder = 0;
            MeshFilter[] filters = parent.GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < filters.Length; i++)
            {
                Renderer weaponRenderer = filters[i].GetComponent<Renderer>();

                if (weaponRenderer != null)
                {
                    minimumSortingOrder = Mathf.Min(minimumSortingOrder, weaponRenderer.sortingOrder);
                    int mipBias = -2;
                    Material weaponMaterialInstance = weaponRenderer.sharedMaterial;
                    if (materialInstances.ContainsKey(weaponRenderer.sharedMaterial))
                    {
                        weaponMaterialInstance = materialInstances[weaponRenderer.sharedMaterial];
                    }
                    else
                    {
                        weaponMaterialInstance = new Material(weaponRenderer.sharedMaterial);
                        materialInstances[weaponRenderer.sharedMaterial] = weaponMaterialInstance;
                    }
                    weaponRenderer.sharedMaterial = weaponMaterialInstance;
                    if (weaponMaterialInstance.HasProperty("_DepthScale"))
                    {
                        usesDepthScale = true;
                        weaponMaterialInstance.SetFloat("_DepthScale", 0.6f);
                    }

                    if (weaponMaterialInstance.HasProperty("_MainTex"))
                    {
                        Texture tex = weaponMaterialInstance.GetTexture("_MainTex");
                        if (tex != null)
                        {
                            tex.mipMapBias = mipBias;
                        }
                    }

                    if (weaponMaterialInstance.HasProperty("_PatternTex"))
                    {
                        Texture tex = weaponMaterialInstance.GetTexture("_PatternTex");
                        if (tex != null)
                        {
                            tex.mipMapBias = mipBias;
                        }
                    }

                    if (weaponMaterialInstance.HasProperty("_DecalTex"))
                    {
                        Texture tex = weaponMaterialInstance.GetTexture("_DecalTex");
                        if (tex != null)
                        {
                            tex.mipMapBias = mipBias;
                        }
                    }

                    // Grey goes through a per-renderer property block, so only this renderer turns
                    // grey and the shared copy is untouched. The block is read first so any
                    // existing overrides are kept. Without greyScale, the shared copy itself is
                    // set to 0, which affects every renderer using it.
                    if (weaponMaterialInstance.HasProperty("_GreyScalar"))
                    {
                        if (greyScale)
                        {
                            MaterialPropertyBlock greyBlock = new MaterialPropertyBlock();
                            weaponRenderer.GetPropertyBlock(greyBlock);
                            greyBlock.SetFloat("_GreyScalar", 1f);
                            weaponRenderer.SetPropertyBlock(greyBlock);
                        }
                        else
                        {
                            weaponMaterialInstance.SetFloat("_GreyScalar", 0f);
                        }
                    }

                    weaponMaterialInstance.renderQueue = 3000;
                }

                if (filters[i].gameObject.tag != "NoOutline")
                {
                    GameObject tmpWeapon = new GameObject(filters[i].gameObject.name + "Outline")
                    {
                        layer = filters[i].gameObject.layer,
                        transform =
                        {
                            parent = filters[i].transform,
                            localPosition = Vector3.zero,
                            localRotation = Quaternion.identity,
                            localScale = Vector3.one,
                        }
                    };
                    var AdvFilter = tmpWeapon.AddComponent<MeshFilter>();

                    ProxyMesh mesh = (filters[i].GetComponent<ProxyMesh>());
                    if (mesh != null)
                    {
                        AdvFilter.mesh = mesh.mesh;
                    }
                    else
                    {
                        Debug.LogWarning("smooth mesh no cached " + filters[i].gameObject.name, filters[i].gameObject);
                        AdvFilter.mesh = filters[i].sharedMesh;
                        NormalSolver.RecalculateNormals(AdvFilter.mesh, 180);
                    }

                    MeshRenderer renderer = tmpWeapon.AddComponent<MeshRenderer>();
                    Material instancedMaterial = outlineMaterial;
                    if (usesDepthScale)
                    {
                        if (materialInstances.ContainsKey(outlineMaterialDepthScale))
                        {
                            instancedMaterial = materialInstances[outlineMaterialDepthScale];
                        }
                        else
                        {
                            instancedMaterial = new Material(outlineMaterialDepthScale);
                            materialInstances[outlineMaterialDepthScale] = instancedMaterial;
                        }
                    }
                    else if (materialInstances.ContainsKey(outlineMaterial))
                    {
                        instancedMaterial = materialInstances[outlineMaterial];
                    }
                    else
                    {
                        instancedMaterial = new Material(outlineMaterial);
                        materialInstances[outlineMaterial] = instancedMaterial;
                    }
                    renderer.sharedMaterial = instancedMaterial;
                    instancedMaterial.renderQueue = 3000;
                    // The depth-scaled outline copy gets 0.8. A plain copy gets 1.1 if its shader
                    // has the property.
                    if (instancedMaterial.HasProperty("_DepthScale") && usesDepthScale)
                    {
                        instancedMaterial.SetFloat("_DepthScale", 0.8f);
                    }
                    else if (instancedMaterial.HasProperty("_DepthScale"))
                    {
                        instancedMaterial.SetFloat("_DepthScale", 1.1f);
                    }
                    // Within a sorting layer, a lower order draws earlier, so the outline draws
                    // before every weapon renderer visited so far.
                    renderer.sortingOrder = minimumSortingOrder - 1;
                }
            }
        }
        return icon;
    }

    /// <summary>
    /// Mounts under primaryMount and fits by comparing width to width. It then applies offsets from
    /// an optional WeaponUIMountOffset on the prefab; without that component, the fitted pose is
    /// kept.
    /// </summary>
    public void MountInstanceOfPrefab(GameObject prefab, bool greyScale = false)
    {
        Mount(prefab, primaryMount, greyScale);

        CenterIcon(false);

        WeaponUIMountOffset mountOffset = prefab.GetComponent<WeaponUIMountOffset>();
        if (mountOffset != null)
            AdjustIcon(mountOffset.positionOffset, mountOffset.rotationOffset, mountOffset.scale);
    }

    /// <summary>
    /// Resets the mounts, spawns a blueprint clone under mount.parent, attaches the weapon to the
    /// primary and secondary mounts, and turns them by the weapon's uiRotationOffset. It then fits
    /// the clone using its z length as width and applies uiPositionOffset and uiScale.
    /// </summary>
    public void MountBlueprintOfWeapon(Weapon modifiedWeaponPrefab)
    {
        mount.parent.localPosition = Vector3.zero;
        mount.localPosition = Vector3.zero;
        mount.localRotation = Quaternion.identity;
        mount.localScale = Vector3.one;
        primaryMount.localRotation = Quaternion.identity;
        secondaryMount.localRotation = Quaternion.identity;

        Mesh originalUIMesh = null;
        MeshFilter meshFilter = modifiedWeaponPrefab.GetComponentInChildren<MeshFilter>();

        // Temporarily puts uiMesh on the prefab's first MeshFilter so the clone is made with it.
        // The restore below runs under the same condition, so the prefab is left as it was.
        if (modifiedWeaponPrefab.uiMesh != null && meshFilter != null)
        {
            originalUIMesh = meshFilter.sharedMesh;
            meshFilter.sharedMesh = modifiedWeaponPrefab.uiMesh;
        }

        GameObject displayIconGO = MountBlueprint(modifiedWeaponPrefab.gameObject, mount.parent);

        if (modifiedWeaponPrefab.uiMesh != null && meshFilter != null)
        {
            meshFilter.sharedMesh = originalUIMesh;
        }

        // The spawned object must carry a Weapon component, or the next line throws a
        // NullReferenceException.
        weapon = displayIconGO.GetComponent<Weapon>() as Weapon;
        weapon.AttachToTransforms(primaryMount, secondaryMount, null);
        // Both mounts were reset to identity above, so this rotation does not build up across
        // repeated mounts.
        primaryMount.Rotate(weapon.uiRotationOffset);
        secondaryMount.Rotate(weapon.uiRotationOffset);

        CenterIcon(true);
        AdjustIcon(weapon.uiPositionOffset, Vector3.zero, weapon.uiScale);
    }

    /// <summary>
    /// Same sequence as MountBlueprintOfWeapon, but it goes through Mount, so there is no wireframe
    /// step and no grey.
    /// </summary>
    public void MountInstanceOfWeapon(Weapon modifiedWeaponPrefab)
    {
        mount.parent.localPosition = Vector3.zero;
        mount.localPosition = Vector3.zero;
        mount.localRotation = Quaternion.identity;
        mount.localScale = Vector3.one;
        primaryMount.localRotation = Quaternion.identity;
        secondaryMount.localRotation = Quaternion.identity;

        Mesh originalUIMesh = null;
        MeshFilter meshFilter = modifiedWeaponPrefab.GetComponentInChildren<MeshFilter>();

        if (modifiedWeaponPrefab.uiMesh != null && meshFilter != null)
        {
            originalUIMesh = meshFilter.sharedMesh;
            meshFilter.sharedMesh = modifiedWeaponPrefab.uiMesh;
        }

        GameObject displayIconGO = Mount(modifiedWeaponPrefab.gameObject, mount.parent);

        if (modifiedWeaponPrefab.uiMesh != null && meshFilter != null)
        {
            meshFilter.sharedMesh = originalUIMesh;
        }

        weapon = displayIconGO.GetComponent<Weapon>() as Weapon;
        weapon.AttachToTransforms(primaryMount, secondaryMount, null);
        primaryMount.Rotate(weapon.uiRotationOffset);
        secondaryMount.Rotate(weapon.uiRotationOffset);

        CenterIcon(true);
        AdjustIcon(weapon.uiPositionOffset, Vector3.zero, weapon.uiScale);
    }

    /// <summary>
    /// Adds to the current pose: position is added, rotation is applied in local space, and scale
    /// is multiplied per axis. Callers run it after CenterIcon, so these offsets are relative to
    /// the fitted pose.
    /// </summary>
    public void AdjustIcon(Vector3 adjustPosition, Vector3 adjustRotation, Vector3 adjustScale)
    {
        mount.localPosition += adjustPosition;
        mount.Rotate(adjustRotation);
        mount.localScale = Vector3.Scale(mount.localScale, adjustScale);
    }

    /// <summary>
    /// Scales mount uniformly so its bounds fit the target box, and places it so the bounds centre
    /// sits on the target centre. With useZasX, the icon's z length is matched against the target
    /// width, for weapons lying along z.
    /// </summary>
    void CenterIcon(bool useZasX)
    {
        // Floor on the measured size so thin or short icons are not blown up. The x floor of 0
        // leaves width as measured.
        Vector3 minSize = new Vector3(0f, 0.75f, 1.25f);

        float scaleFix = 1f;
        Bounds iconBounds = mount.gameObject.CalculateBounds(Space.Self, Vector3.zero, false, false);
        iconBounds.size = Vector3.Max(iconBounds.size, minSize);

        // Example: target size (2,1,1) and icon bounds (0.5,0.5,3) floored to (0.5,0.75,3) give
        // 1/0.75 = 1.33 from height. With useZasX, 2/3 = 0.67 is smaller, so the scale is 0.67.
        scaleFix = this.iconBounds.size.y / iconBounds.size.y;
        if (useZasX)
        {
            scaleFix = Mathf.Min(scaleFix, this.iconBounds.size.x / iconBounds.size.z);
        }
        else
        {
            scaleFix = Mathf.Min(scaleFix, this.iconBounds.size.x / iconBounds.size.x);
        }

        mount.parent.localPosition = this.iconBounds.center;
        // The parent sits at the target centre, and mount is pulled back by the scaled bounds
        // centre, so the icon's centre lands on the parent's origin.
        mount.localPosition = -(iconBounds.center * scaleFix);
        mount.localScale = Vector3.one * scaleFix;
    }

    /// <summary>
    /// Removes whatever is mounted and returns both mounts to identity rotation. It is safe to call
    /// when nothing is mounted.
    /// </summary>
    public void ClearWeaponMount()
    {
        if (weapon != null)
        {
            weapon.DestroyMe();
        }
        else if (icon != null)
        {
            // Detaching takes the icon out of the hierarchy at once, since Destroy only takes
            // effect at the end of the frame. A mount in the same frame then does not find its
            // meshes.
            icon.transform.parent = null;
            GameObject.Destroy(icon);
        }
        // Both references are cleared on either path, so the next Mount does not try to clear
        // again.
        icon = null;
        weapon = null;
        primaryMount.localRotation = Quaternion.identity;
        secondaryMount.localRotation = Quaternion.identity;
    }

    void OnDrawGizmosSelected()
    {
        // Draws the target box in world space, with its size scaled by the lossy scale, for
        // placing iconBounds in the editor.
        Gizmos.DrawWireCube(transform.position + iconBounds.center, Vector3.Scale(iconBounds.size, transform.lossyScale));
    }
}
