/*
 * Turns one DragonBones slot into geometry an NGUI widget can draw. _UpdateFrame reads the slot's
 * texture region and either its mesh data or a four-corner quad into base vertices and UVs.
 * _UpdateMesh re-poses mesh vertices from bone weights or per-vertex offsets. _UpdateTransform
 * stores position, rotation and scale for a lazily built local matrix and shears mesh vertices
 * when skewed. Results land in finalVertices, finalUvs and finalColors. The UIDragonBones proxy
 * fetched in _OnUpdateDisplay supplies the tint and takes z-order flags, so that call must precede
 * colour and z-order updates.
 */
using DragonBones;
using UnityEngine;

namespace DragonBones.Unity
{
    /// <summary>
    /// UISlot
    /// </summary>
    public class UISlot : Slot
    {
        /// <summary>
        /// Copied from the parent's visibility and cleared when the slot has no displayable
        /// texture.
        /// </summary>
        public bool isVisible = true;
        private bool _skewed = false;
        private UIDragonBones _proxy;

        /// <summary>
        /// Per-vertex texture coordinates as fractions of the whole atlas, indexed like _vertices.
        /// </summary>
        public Vector2[] _uvs;
        /// <summary>
        /// Unskewed vertex positions; shear output goes to _vertices2 so repeated transforms never
        /// compound on these.
        /// </summary>
        public Vector3[] _vertices;
        private Vector3[] _vertices2;
        public Color32[] _colors;
        /// <summary>
        /// Mesh triangle list, three vertex indices per triangle, read from the shared int array.
        /// </summary>
        private int[] triangles;
        /// <summary>
        /// Set by a mesh frame; setFinalVertices only expands through triangles while this is set.
        /// </summary>
        private bool isMesh;

        /// <summary>
        /// Shared by every slot as scratch for quad UVs; copyArr copies it into finalUvs so slots
        /// never share the result.
        /// </summary>
        private static readonly Vector2[] _helpVector2s = new Vector2[] { new Vector2(), new Vector2(), new Vector2(), new Vector2() };
        /// <summary>
        /// Scratch vector for position, rotation and scale; each assignment to a field copies it by
        /// value, since Vector3 is a struct.
        /// </summary>
        private static Vector3 _helpVector3 = new Vector3();
        /// <summary>
        /// Drawable vertices: for a mesh, four per triangle with the fourth repeating the third
        /// corner, so 3 triangles give 12 entries; for a quad, its four corners.
        /// </summary>
        public  Vector3[] finalVertices;
        public Vector2[] finalUvs;
        public Color32[] finalColors;
        /// <summary>
        /// Cached TRS of localPosition, localEulerRotation and localScale; valid only while
        /// localIsDirty is false.
        /// </summary>
        public Matrix4x4 localTransformMatrix;
        /// <summary>
        /// Updates overwrite only x and y here, so a z set elsewhere survives every frame and
        /// transform update.
        /// </summary>
        private Vector3 localPosition;
        private Vector3 localEulerRotation;
        private bool localIsDirty = true;
        private Vector3 localScale = Vector3.one;
        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>The proxy.</value>
        public UIDragonBones proxy
        {
            get
            {
                return _proxy;
            }
        }

        /// <summary>
        /// get local matrix
        /// </summary>
        /// <returns></returns>
        public Matrix4x4 getLocalTransformMatrix()
        {
            if (localIsDirty)
            {
                localTransformMatrix = Matrix4x4.TRS(localPosition, Quaternion.Euler(localEulerRotation), localScale);
                localIsDirty = false;
            }

            return localTransformMatrix;

        }


#region Override

        /// <summary>
        /// _OnClear.
        /// </summary>
        protected override void _OnClear()
        {
            base._OnClear();
            _skewed = false;
            _proxy = null;
            _uvs = null;
            _vertices = null;
            _vertices2 = null;
            _colors = null;
        }
        /// <summary>
        /// _OnUpdateDisplay.
        /// </summary> 
        protected override void _OnUpdateDisplay()
        {
            // Caches the proxy that _UpdateColor and _UpdateZOrder dereference; both assume this
            // has already run.
            _proxy = _armature.proxy as UIDragonBones;
        }
        /// <summary>
        /// _AddDisplay.
        /// </summary> 
        protected override void _AddDisplay()
        {
        }

        /// <summary>
        /// _ReplaceDisplay.
        /// </summary> 
        protected override void _ReplaceDisplay(object value)
        {
        }

        protected override void _RemoveDisplay()
        {
        }
        /// <summary>
        /// _UpdateZorder.
        /// </summary> 
        protected override void _UpdateZOrder()
        {
            // Only flags the proxy; the slot keeps no draw order of its own.
            _proxy.zOrderDirty = true;
        }

        internal override void _UpdateVisible()
        {

            isVisible = _parent.visible;
        }

        internal override void _UpdateBlendMode()
        {
        }

        protected override void _UpdateColor()
        {
            // A slot holding a child armature builds no colours here.
            if (_childArmature != null)
            {
            }
            else if (finalVertices != null)
            {
                // Colours map one to one onto finalVertices, so the array is reallocated whenever
                // a frame change alters that count.
                if (_colors == null || _colors.Length != finalVertices.Length)
                {
                    _colors = new Color32[finalVertices.Length];
                }
                var uiColor = _proxy.color;
                for (var i = 0; i < finalVertices.Length; ++i)
                {
                    // Each channel is the slot multiplier times the widget colour (0 to 1), scaled
                    // to a byte and truncated: red multiplier 0.5 with widget red 1 gives 127.5,
                    // stored as 127.
                    _colors[i].r = (byte)(_colorTransform.redMultiplier * uiColor.r* 255f );
                    _colors[i].g = (byte)(_colorTransform.greenMultiplier * uiColor.g * 255f);
                    _colors[i].b = (byte)(_colorTransform.blueMultiplier * uiColor.b * 255f);
                    _colors[i].a = (byte)(_colorTransform.alphaMultiplier * uiColor.a * 255f);
                }

                // finalColors shares _colors, so the next update rewrites the same array in place.
                finalColors = _colors;
            }
        }

        protected override void _UpdateFrame()
        {
            // Only UITextureData carries an atlas texture; any other texture data is treated like
            // an empty display.
            var currentTextureData = _textureData as UITextureData;
            if (_displayIndex >= 0 && currentTextureData != null)
            {
                var currentTextureAtlasWidth = (float) currentTextureData.atlasTexture.width;
                var currentTextureAtlasHeight = (float) currentTextureData.atlasTexture.height;
                finalUvs = null;
                finalVertices = null;
                // Vertex scale combines the armature's scale with the texture's own, so 0.5 and 2
                // give 1.
                var scale = _armature.armatureData.scale * currentTextureData.scale;
                var textureAtlasX = currentTextureData.region.x;
                var textureAtlasY = currentTextureData.region.y;
                var textureAtlasWidth = currentTextureData.region.width;
                var textureAtlasHeight = currentTextureData.region.height;
                if (_meshData != null)
                {
                    // The mesh data sits three levels below the DragonBonesData whose shared int
                    // and float arrays hold every mesh.
                    var dragonBonesData = _meshData.parent.parent.parent;
                    var intArray = dragonBonesData.intArray;
                    var floatArray = dragonBonesData.floatArray;

                    var vertexCount = intArray[_meshData.offset + (int) BinaryOffset.MeshVertexCount];
                    var triangleCount = intArray[_meshData.offset + (int) BinaryOffset.MeshTriangleCount];
                    var vertexOffset = intArray[_meshData.offset + (int) BinaryOffset.MeshVertexOffset];
                    if (vertexOffset < 0)
                    {
                        vertexOffset += 65536; // Fixed out of bouds bug.
                    }

                    // UVs follow the position block, which has two floats per vertex, so 10
                    // vertices starting at offset 100 put the UVs at 120.
                    var uvOffset = vertexOffset + vertexCount * 2;
                    if (this._uvs == null || this._uvs.Length != vertexCount)
                    {
                        this._uvs = new Vector2[vertexCount];
                        ;
                    }

                    if (this._vertices == null || this._vertices.Length != vertexCount)
                    {
                        this._vertices = new Vector3[vertexCount];
                        this._vertices2 = new Vector3[vertexCount];
                    }

                    if (triangles == null || triangles.Length != triangleCount * 3)
                    {
                        triangles = new int[triangleCount * 3];
                    }

                    isMesh = true;
                    for (int i = 0, iV = vertexOffset, iU = uvOffset; i < vertexCount; ++i)
                    {
                        _vertices[i].x = floatArray[iV++] * _armature.armatureData.scale;
                        _vertices[i].y = floatArray[iV++] * _armature.armatureData.scale;

                        // u is a fraction of the texture region: u 0.5 in a region at x 64 and 128
                        // wide, on a 512-wide atlas, gives (64 + 64) / 512 = 0.25.
                        this._uvs[i].x = (textureAtlasX + floatArray[(iU++)] * textureAtlasWidth)/ currentTextureAtlasWidth;
                        // v is flipped inside the region before dividing, so v 0 maps to the
                        // region's far edge and v 1 to its origin.
                        this._uvs[i].y = (textureAtlasY + (textureAtlasHeight - floatArray[(iU++)] * textureAtlasHeight))/ currentTextureAtlasHeight;
                        // Keeps _vertices2 matching the base shape until a shear overwrites it.
                        this._vertices2[i] = _vertices[i];

                    }

                    for (int i = 0; i < triangleCount * 3; ++i)
                    {
                        // Triangle indices follow the mesh header at MeshVertexIndices, three per
                        // triangle.
                        triangles[i] = intArray[_meshData.offset + (int) BinaryOffset.MeshVertexIndices + i];
                    }
                    if ((finalVertices == null) || (finalVertices.Length != triangleCount * 4))
                    {
                        finalVertices = new Vector3[triangleCount * 4];
                    }
                    if ((finalUvs == null) || (finalUvs.Length != triangleCount * 4))
                    {
                        finalUvs = new Vector2[triangleCount * 4];
                    }
                    // Each triangle becomes a quad whose fourth corner repeats the third, so a
                    // fill that emits four vertices per shape draws it as a triangle.
                    for (var i = 0; i < triangleCount; ++i)
                    {
                        finalVertices[i * 4] = _vertices[triangles[i * 3]];
                        finalVertices[i * 4 + 1] = _vertices[triangles[i * 3 + 1]];
                        finalVertices[i * 4 + 2] = _vertices[triangles[i * 3 + 2]];
                        finalVertices[i * 4 + 3] = _vertices[triangles[i * 3 + 2]];
                        finalUvs[i * 4] = _uvs[triangles[i * 3]];
                        finalUvs[i * 4 + 1] = _uvs[triangles[i * 3 + 1]];
                        finalUvs[i * 4 + 2] = _uvs[triangles[i * 3 + 2]];
                        finalUvs[i * 4 + 3] = _uvs[triangles[i * 3 + 2]];
                    }

                }
                else
                {
                    // Without mesh data, the slot is a single quad over the whole texture region.
                    if (_vertices == null || _vertices.Length != 4)
                    {
                        _vertices = new Vector3[4];
                        _vertices2 = new Vector3[4];
                    }

                    for (var i = 0; i < 4; ++i)
                    {
                        var x = 0.0f;
                        var y = 0.0f;
                        // Corners run (0,0), (1,0), (1,1), (0,1), one turn around the region.
                        switch (i)
                        {
                            case 0:
                                break;
                            case 1:
                                x = 1.0f;
                                break;
                            case 2:
                                x = 1.0f;
                                y = 1.0f;
                                break;
                            case 3:
                                y = 1.0f;
                                break;
                            default:
                                break;
                        }

                        // Quad UVs are not flipped, unlike mesh UVs: corner 2 of a 128×32 region
                        // at (64,0) on a 512×256 atlas gives (0.375, 0.125).
                        _helpVector2s[i].x = (textureAtlasX + x * textureAtlasWidth) / currentTextureAtlasWidth;
                        _helpVector2s[i].y = (textureAtlasY + y * textureAtlasHeight) / currentTextureAtlasHeight;

                        float w = textureAtlasWidth * scale;
                        float h = textureAtlasHeight * scale;
                        float pX = _pivotX ;
                        float pY = _pivotY ;

                        // Each corner is the scaled region size minus the pivot, so width 128 at
                        // scale 1 with pivot x 64 spans x from -64 to 64.
                        _vertices[i].x = x * w - pX;
                        _vertices[i].y = y *  h - pY;
                        _vertices[i].z = 0.0f;

                        _vertices2[i] = _vertices[i];
                    }
                    // Copying keeps finalVertices and finalUvs separate from _vertices and from
                    // the shared static UV scratch.
                    this.finalVertices = copyArr<Vector3>(this.finalVertices, _vertices);
                    this.finalUvs = copyArr<Vector2>(this.finalUvs, _helpVector2s);
                }
                // A frame can change the vertex count, so colour, visibility and blend state are
                // flagged to refresh against the new arrays.
                _blendModeDirty = true;
                _colorDirty = true;
                _visibleDirty = true;
            }
            else
            {
                // With nothing to show, the slot is hidden and moved to the origin in x and y,
                // keeping z.
                isVisible = false;
                _helpVector3.x = 0.0f;
                _helpVector3.y = 0.0f;
                _helpVector3.z = localPosition.z;
                localPosition = _helpVector3;
                localIsDirty = true;
            }
        }


        /// <summary>
        /// For a mesh, re-expands per-vertex positions into four entries per triangle through the
        /// stored indices; otherwise the caller's array becomes finalVertices itself, without a
        /// copy.
        /// </summary>
        private void setFinalVertices(Vector3[] vertices)
        {
            if (isMesh && triangles != null)
            {
                var triangleCount = triangles.Length / 3;
                if ((finalVertices == null) || (finalVertices.Length != triangleCount * 4))
                {
                    finalVertices = new Vector3[triangleCount * 4];
                }
                for (var i = 0; i < triangleCount; ++i)
                {
                    finalVertices[i * 4] = vertices[triangles[i * 3]];
                    finalVertices[i * 4 + 1] = vertices[triangles[i * 3 + 1]];
                    finalVertices[i * 4 + 2] = vertices[triangles[i * 3 + 2]];
                    finalVertices[i * 4 + 3] = vertices[triangles[i * 3 + 2]];
                }
            }
            else
            {
                finalVertices = vertices;
            }
        }


        /// <summary>
        /// Reuses current when its length matches and allocates otherwise; the elements are copied
        /// either way, so later writes to newVec do not show in the result.
        /// </summary>
        private T[] copyArr<T>(T[] current,T[] newVec)
        {
            if ((current == null) || (current.Length != newVec.Length))
            {
                current = new T[newVec.Length];
            }
            for(int i=0;i< newVec.Length;i++)
            {
                current[i] = newVec[i];
            }
            return current;
        }

        /// <summary>
        /// _UpdateMesh.
        /// </summary> 
        protected override void _UpdateMesh()
        {
            // Per-vertex offsets, two floats per vertex, are added only when present.
            bool hasFFD = _ffdVertices.Count > 0;

            var scale = _armature.armatureData.scale;
            var meshData = _meshData;
            var weightData = meshData.weight;
            var dragonBonesData = meshData.parent.parent.parent;
            var intArray = dragonBonesData.intArray;
            var floatArray = dragonBonesData.floatArray;
            var vertexCount = intArray[meshData.offset + (int) BinaryOffset.MeshVertexCount];
            // Weighted mesh: each vertex blends its bones' global transforms, so the result is
            // already in armature space.
            if (weightData !=null)
            {
                var vertexOffset = intArray[weightData.offset + (int) BinaryOffset.WeigthMeshVertextCount];
                if (vertexOffset < 0) vertexOffset += 65536; // Fixed out of bouds bug.
                var boneCount = weightData.bones.Count;
                // The per-vertex bone data starts after the header and the list of boneCount mesh
                // bone entries.
                int weightBoneIndices = weightData.offset + (int) BinaryOffset.WeigthBoneIndices + boneCount;
                var floatOffset = vertexOffset;
                var ffdIndex = 0;
                for (var i = 0; i < vertexCount; ++i)
                {
                    // Each vertex stores its bone count followed by that many bone indices; the
                    // float array holds weight, x and y for each bone in the same order.
                    var vertexBoneCount = intArray[weightBoneIndices++];
                    var xG = 0.0f;
                    var yG = 0.0f;
                    for (int j = 0; j < vertexBoneCount; j++)
                    {
                        var boneIndex = intArray[weightBoneIndices++];
                        var bone = _meshBones[boneIndex];
                        if (bone != null)
                        {
                            var matrix = bone.globalTransformMatrix;
                            var weight = floatArray[floatOffset++];
                            var xL = floatArray[floatOffset++] * scale;
                            var yL = floatArray[floatOffset++] * scale;
                            if (hasFFD)
                            {
                                xL += _ffdVertices[ffdIndex++];
                                yL += _ffdVertices[ffdIndex++];
                            }

                            // The bone matrix transforms the local point, and the result is scaled
                            // by the bone's weight: weights 0.25 and 0.75 placing the point at x 4
                            // and x 8 give 1 + 6 = 7.
                            xG += (matrix.a * xL + matrix.c * yL + matrix.tx) * weight;
                            yG += (matrix.b * xL + matrix.d * yL + matrix.ty) * weight;
                        }
                    }

                    _vertices[i].x = xG;
                    _vertices[i].y = yG;

                    _vertices2[i].x = _vertices[i].x;
                    _vertices2[i].y = _vertices[i].y;
                }
                setFinalVertices(_vertices);
            }
            else if (hasFFD)
            {
                // Unweighted mesh with offsets: each position is the scaled base vertex plus its
                // offset.
                var vertexOffset = intArray[meshData.offset + (int) BinaryOffset.MeshVertexOffset];
                if (vertexOffset < 0) vertexOffset += 65536; // Fixed out of bouds bug.

                float xL = 0.0f;
                float yL = 0.0f;

                for (int i = 0, vvOffset = 0, ffdIndex = 0; i < vertexCount; ++i, vvOffset += 2, ffdIndex += 2)
                {
                    // Offsets pair with vertices two floats at a time, so vertex 3 uses offset
                    // entries 6 and 7.
                    xL = floatArray[vertexOffset + vvOffset] * scale + _ffdVertices[ffdIndex];
                    yL = floatArray[vertexOffset + vvOffset + 1] * scale + _ffdVertices[ffdIndex + 1];

                    _vertices[i].x = xL;
                    _vertices[i].y = yL;

                    _vertices2[i].x = _vertices[i].x;
                    _vertices2[i].y = _vertices[i].y;
                }
                setFinalVertices(_vertices);
            }
        }
        /// <summary>
        /// _UpdateTransform.
        /// </summary> 
        protected override void _UpdateTransform(bool isSkinnedMesh)
        {
            // Skinned vertices already include the bone transforms, so the local transform resets
            // to identity apart from z.
            if (isSkinnedMesh)
            {
                localPosition = new Vector3(0.0f, 0.0f,  localPosition.z);
                localEulerRotation = Vector3.zero;
                localScale = Vector3.one;
                localIsDirty = true;
            }
            else
            {
                // Refreshes global before its position, rotation, skew and scale are read.
                UpdateGlobalTransform();
                //UIwidget所需的TRS
                var flipX = _armature.flipX;
                var flipY = _armature.flipY;
             
                _helpVector3.x = global.x;
                _helpVector3.y = global.y;
                _helpVector3.z = localPosition.z;
                localPosition = _helpVector3;
                localIsDirty = true;


                if (_childArmature == null)
                {
                    // A plain slot mirrors by turning 180 degrees about the x axis for flipY and
                    // about the y axis for flipX; the angle is converted from radians to degrees.
                    _helpVector3.x = flipY ? 180.0f : 0.0f;
                    _helpVector3.y = flipX ? 180.0f : 0.0f;
                    _helpVector3.z = global.rotation * Transform.RAD_DEG;
                }
                else
                {

                    // A child armature gets no axis turns; its angle is negated when exactly one
                    // axis is flipped.
                    _helpVector3.x = 0.0f;
                    _helpVector3.y = 0.0f;
                    _helpVector3.z = global.rotation * Transform.RAD_DEG;
                    if (flipX != flipY)
                    {
                        _helpVector3.z = -_helpVector3.z;
                    }
                }
                // Flip rotation.
                if (flipX || flipY)
                {
                    // Both flips add a half turn, flipX alone gives 180 minus the angle, and flipY
                    // alone negates it. A plain slot at 30 degrees with flipX ends at 150; a child
                    // armature ends at 180 - (-30) = 210.
                    if (flipX && flipY)
                    {
                        _helpVector3.z += 180.0f;
                    }
                    else if (flipX)
                    {
                        _helpVector3.z = 180.0f - _helpVector3.z;
                    }
                    else
                    {
                        _helpVector3.z = -_helpVector3.z;
                    }
                }

                localEulerRotation = _helpVector3;
                localIsDirty = true;
                if (_meshData != null)
                {
                    // Skew applies only to meshes and is in radians. With both flips or neither,
                    // the angle is mirrored and offset by π: skew 0 with no flips gives -π, whose
                    // cos -1 and near-zero sin leave x almost unchanged and negate y.
                    var rotation = global.skew;
                    var skewRotation = rotation;
                    if (flipX && flipY)
                    {
                        skewRotation = -rotation + Transform.PI;
                    }
                    else if (!flipX && !flipY)
                    {
                        skewRotation = -rotation - Transform.PI;
                    }

                    var skewed = skewRotation < -0.01f || 0.01f < skewRotation;
                    // Also runs when the previous update was skewed, so the first unskewed update
                    // still overwrites the sheared vertices.
                    if (_skewed || skewed)
                    {
                        _skewed = skewed;
                        // When scaleX is negative, x is mirrored before the shear.
                        var inverted = (global.scaleX >= 0.0f);
                        var cos = Mathf.Cos(skewRotation);
                        var sin = Mathf.Sin(skewRotation);
                        // The shear reads the base _vertices and writes _vertices2, so running it
                        // every frame never accumulates.
                        for (int i = 0, l = _vertices.Length; i < l; ++i)
                        {
                            var x = _vertices[i].x;
                            var y = _vertices[i].y;
                            if (inverted)
                            {
                                _vertices2[i].x = x + y * sin;
                            }
                            else
                            {
                                _vertices2[i].x = -x + y * sin;
                            }
                            _vertices2[i].y = y * cos;
                        }
                        setFinalVertices(_vertices2);
                    }

                }

                // Scale carries the signs of scaleX and scaleY; z stays 1.
                _helpVector3.x = global.scaleX;
                _helpVector3.y = global.scaleY;
                _helpVector3.z = 1;
                localScale = _helpVector3;
                localIsDirty = true;
            }
            UpdateNormal();
        }

        public void UpdateNormal()
        {
        }
#endregion
    }
}
